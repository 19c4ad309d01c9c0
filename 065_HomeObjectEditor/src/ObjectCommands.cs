/*
 * Runs the object editor's Object menu. Init registers each command, with this class or the
 * localisation import client as its handler, and builds the validation configuration used after
 * age ratings are edited. The command service then calls CanDoCommand to enable entries,
 * UpdateCommand to relabel them and DoCommand to run them. DoCommand either opens a dialog and
 * refreshes the editor, runs an add command and queues it only on success, sends deletes to the
 * standard delete command, or builds a command line and starts the external preview program.
 * Private helpers copy age ratings between the header component's "legal" list and the age rating
 * dialog's data.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Windows.Forms;
using Pridaren.Utilities;
using Pridaren.Editors.Plugins;
using Pridaren.Editors.Services;
using Pridaren.Editors.Commands;
using Pridaren.Dom;
using Pridaren.Dom.Editors;
using Home.Object;
using Home.Localisation;
using Home.ObjectEditor.Commands;
using AgeRating;
using Home.RepertoireEditor;
using LocalisationExport;
using Home.Plugin;
using IPlugin = Home.Plugin.IPlugin;
using Home.Validation.Object;
using Home.Core;
using System.Diagnostics;
using System.IO;

namespace Home.ObjectEditor
{
	/// <summary>
	/// This plugin implements the client commands for this IPluginEditor implementation.
	/// </summary>
	public class ObjectCommands
		: CommandPlugin
	{
		/// <summary>
		/// The output service.
		/// </summary>
		private IOutputService m_outputService;

		/// <summary>
		/// The localisation import command client.
		/// </summary>
		private LocalisationExportCommandClient m_localisationExport;

		/// <summary>
		/// The validation framework.
		/// </summary>
		private PluginFramework m_framework;

		/// <summary>
		/// The validation configuration.
		/// </summary>
		private PluginConfiguration m_configuration;

		/// <summary>
		/// Init.
		/// </summary>
		/// <param name="plugins">The plugin dictionary to use.</param>
		protected override bool Init(PluginDictionary plugins)
		{
			// Nothing is registered unless the base plugin initialises first. In that case Init
			// returns false and the fields stay null.
			if (base.Init(plugins))
			{
				m_outputService = plugins.GetPlugin<IOutputService>();
				ICommandService commandService = plugins.GetPlugin<ICommandService>();
				// The menu is registered before the commands that name it as their parent.
				commandService.RegisterMenu(Menu.kObjectMenu, "Object", "Object Menu");

				m_localisationExport = new LocalisationExportCommandClient();

				ApplicationLocalisation localisation = ApplicationLocalisation.Instance;
				// Every command here passes this as its handler, so the Command value given as the
				// tag comes back into CanDoCommand, DoCommand and UpdateCommand.
				commandService.RegisterCommand(Command.kEditThumbnails, Menu.kObjectMenu, MenuGroup.kThumbnailGroup, localisation.GetPhrase("EditThumbnails"), localisation.GetPhrase("EditThumbnails"), Keys.None, null, CommandVisibility.Menu, this);
				commandService.RegisterCommand(Command.kEditAgeRatings, Menu.kObjectMenu, MenuGroup.kThumbnailGroup, localisation.GetPhrase("EditAgeRatings"), localisation.GetPhrase("EditAgeRatings"), Keys.None, null, CommandVisibility.Menu, this);

				commandService.RegisterCommand(Command.kAddComponent, Menu.kObjectMenu, MenuGroup.kComponentGroup, localisation.GetPhrase("AddComponent"), localisation.GetPhrase("AddComponentDescription"), Keys.None, null, CommandVisibility.Menu, this);
				// The Delete key is given to three commands, one each for components, resources
				// and list items. Which one fires depends on the context.
				commandService.RegisterCommand(Command.kDeleteComponent, Menu.kObjectMenu, MenuGroup.kComponentGroup, localisation.GetPhrase("DeleteComponent"), localisation.GetPhrase("DeleteComponentDescription"), Keys.Delete, null, CommandVisibility.ContextMenu, this);
				commandService.RegisterCommand(Command.kAddLocalResource, Menu.kObjectMenu, MenuGroup.kResourceGroup, localisation.GetPhrase("AddLocalResource"), localisation.GetPhrase("AddLocalResourceDescription"), Keys.None, null, CommandVisibility.Menu, this);
				commandService.RegisterCommand(Command.kAddResourceOverride, Menu.kObjectMenu, MenuGroup.kResourceGroup, localisation.GetPhrase("AddResourceOverride"), localisation.GetPhrase("AddResourceOverrideDesc"), Keys.None, null, CommandVisibility.ContextMenu, this);
				commandService.RegisterCommand(Command.kDeleteResource, Menu.kObjectMenu, MenuGroup.kResourceGroup, localisation.GetPhrase("DeleteResource"), localisation.GetPhrase("DeleteResourceDescription"), Keys.Delete, null, CommandVisibility.ContextMenu, this);

				commandService.RegisterCommand(Command.kEditRepertoires, Menu.kObjectMenu, MenuGroup.kResourceGroup, localisation.GetPhrase("EditRepertoires"), localisation.GetPhrase("EditRepertoiresDescription"), Keys.None, null, CommandVisibility.ContextMenu, this);

				commandService.RegisterCommand(Command.kAddListItem, Menu.kObjectMenu, MenuGroup.kListGroup, localisation.GetPhrase("AddListItemFull"), localisation.GetPhrase("AddListItemDescription"), Keys.None, null, CommandVisibility.Menu, this);
				commandService.RegisterCommand(Command.kDeleteListItem, Menu.kObjectMenu, MenuGroup.kListGroup, localisation.GetPhrase("DeleteListItem"), localisation.GetPhrase("DeleteListItemDescription"), Keys.Delete, null, CommandVisibility.ContextMenu, this);

				commandService.RegisterCommand(Command.kViewOnPS3, Menu.kObjectMenu, MenuGroup.kPreviewGroup, localisation.GetPhrase("PreviewOnPS3"), localisation.GetPhrase("PreviewOnPS3Description"), Keys.None, null, CommandVisibility.ContextMenu, this);
				commandService.RegisterCommand(Command.kLaunchOptions, Menu.kObjectMenu, MenuGroup.kPreviewGroup, localisation.GetPhrase("LaunchOptions"), localisation.GetPhrase("LaunchOptionsDescription"), Keys.None, null, CommandVisibility.ContextMenu, this);

				// These two entries use the import client's own command tags and are handled by
				// that client, so the switch statements below never see them.
				CommandService.RegisterCommand(LocalisationExportCommandClient.Command.kImportLocalisation, Menu.kObjectMenu, MenuGroup.kLocalisationGroup, "Import Localization", "Import Localization data for this object.", Keys.None, Resources.DocumentGetLatestImage, CommandVisibility.Menu, m_localisationExport);
				CommandService.RegisterCommand(LocalisationExportCommandClient.Command.kImportAllLocalisation, Menu.kObjectMenu, MenuGroup.kLocalisationGroup, "Import All Localization", "Import Localization for all objects in the object folder.", Keys.None, Resources.DocumentGetLatestImage, CommandVisibility.Menu, m_localisationExport);


				///////// configuration
				m_framework = new PluginFramework();
				// The framework and configuration are built once here and reused every time age
				// ratings are saved.
				m_framework.EnableLogging = true;
				// create the configuration
				m_configuration = new PluginConfiguration();
				IPlugin validator = new ObjectValidator();
				// The validator writes its output to a "build" folder under the project root, and
				// is keyed by the component keys it reports.
				string outputDir = Path.Combine(PathUtils.GetProjectRoot(), "build");
				m_configuration.Add(validator, validator.ComponentKeys, outputDir);

				return true;
			}
			return false;
		}

		/// <summary>
		/// The launch options dialog.
		/// </summary>
        LaunchOptionsForm m_launchOptionsForm = new LaunchOptionsForm(false, false);

		/// <summary>
		/// These values are the tags passed back to the handler methods. Each group of values
		/// matches a menu group below.
		/// </summary>
		public enum Command
		{
			kEditThumbnails,
			kEditAgeRatings,
			kEditRepertoires,

			kAddComponent,
            kDeleteComponent,

            kAddLocalResource,
			kAddResourceOverride,
			kDeleteResource,

			kAddLocalisationItem,
			kDeleteLocalisationItem,

			kAddListItem,
			kDeleteListItem,

			kViewOnPS3,
			kLaunchOptions
		}

		private enum Menu
		{
			kObjectMenu
		}

		private enum MenuGroup
		{
			kThumbnailGroup,
			kComponentGroup,
			kResourceGroup,
			kLocalisationGroup,
			kListGroup,
			kPreviewGroup,
		}

		/// <summary>
		/// Returns whether or not a command is enabled.
		/// </summary>
		/// <param name="commandTag">The command that the query is for.</param>
		/// <returns>Whether the command is enabled or not.</returns>
		public override bool CanDoCommand(object commandTag)
		{
			// A tag that is not a Command, or an editor with no current object, disables the
			// entry.
			if (commandTag is Command && ObjectEditorApplication.Editor.CurrentObject != null)
			{
				bool bEnabled = true;
				switch ((Command)commandTag)
				{
					case Command.kEditThumbnails:
                        {
                            bEnabled = true;
                            break;
                        }

					case Command.kEditAgeRatings:
						{
							bEnabled = true;
							break;
						}

					case Command.kEditRepertoires:
						{
							bEnabled = true;
							break;
						}

					case Command.kAddComponent:
						{
							bEnabled = true;
							break;

						}
					case Command.kDeleteComponent:
						{
							// A component can be deleted only when one is selected and the current
							// object agrees it can be removed.
							bEnabled = ObjectEditorApplication.Editor.SelectedComponent != null && ObjectEditorApplication.Editor.CurrentObject.CanRemoveComponent(ObjectEditorApplication.Editor.SelectedComponent);
							break;
								 
						}
					case Command.kAddLocalResource:
						{
							bEnabled = true;
							break;
						}
					case Command.kAddResourceOverride:
						{
							bEnabled = ObjectEditorApplication.Editor.SelectedResource != null;
							break;
						}
					case Command.kDeleteResource:
						{
							bEnabled = ObjectEditorApplication.Editor.SelectedResource != null;
							break;
						}
					case Command.kAddLocalisationItem:
						{
							bEnabled = true;
							break;
						}
					case Command.kDeleteLocalisationItem:
						{
							bEnabled = ObjectEditorApplication.Editor.SelectedLocalisationItem != null;
							break;
						}
					case Command.kAddListItem:
						{
							// Adding a list item needs a selected list whose child element name is
							// not marked read-only in that list's annotations.
							if (ObjectEditorApplication.Editor.SelectedObjectList != null)
							{
								bEnabled = !ObjectEditorApplication.Editor.SelectedObjectList.Annotations.IsReadOnly(ObjectEditorApplication.Editor.SelectedObjectList.ChildName);
							}
							else
							{
								bEnabled = ObjectEditorApplication.Editor.SelectedObjectList != null;
							}
							break;
						}
					case Command.kDeleteListItem:
						{
							// Deleting needs a selected list or bag that is itself an element of a
							// parent list.
							bEnabled = (ObjectEditorApplication.Editor.SelectedObjectList != null && ObjectEditorApplication.Editor.SelectedObjectList.Parent is ObjectList) || (ObjectEditorApplication.Editor.SelectedObjectBag != null && ObjectEditorApplication.Editor.SelectedObjectBag.Parent is ObjectList);
							break;
						}
					case Command.kViewOnPS3:
						{
							bEnabled = true;
							break;
						}

					case Command.kLaunchOptions:
						{
							bEnabled = true;
							break;
						}
					// Any other Command value is disabled.
					default:
						{
							bEnabled = false;
							break;
						}
				}
				return bEnabled;
			}

			return false;
		}

		/// <summary>
		/// Carry out the command.
		/// </summary>
		/// <param name="commandTag">The command that we're doing.</param>
		public override void DoCommand(object commandTag)
		{
            // Any SystemException is shown in an error box instead of escaping the handler. This
            // includes the InvalidCastException thrown when the tag is not a Command.
            try
            {
				if ((Command)commandTag == Command.kEditThumbnails)
				{
					Odc odc = ObjectManager.GetOdc(ObjectEditorApplication.Editor.CurrentObject.Uuid);
					ThumbnailResults results = new ThumbnailResults(odc);

					ThumbnailForm form = new ThumbnailForm(ThumbnailForm.GameObjectType.kObject, results);
					if (form.ShowDialog() == DialogResult.OK)
					{
						string language = form.SelectedLanguage;
						// With a single language, only that language's entry is updated. If the
						// object has no data for it, nothing is marked dirty.
						if (form.ApplyToAllLanguages == false)
						{
							OdcData currentData = odc.GetLanguageData(language);
							if (currentData != null)
							{
								// Currently selected language
								currentData.SmallImage = results.GetSmallImagePath(currentData.Language);
								currentData.LargeImage = results.GetLargeImagePath(currentData.Language);
								currentData.MakerImage = results.GetMakerImagePath(currentData.Language);
								odc.Dirty = true;
							}
						}
						else
						{
							// All languages
							foreach (OdcData data in odc.OdcData)
							{
								// Every language entry gets the image paths of the language picked
								// in the dialog, not its own.
								data.SmallImage = results.GetSmallImagePath(language);
								data.LargeImage = results.GetLargeImagePath(language);
								data.MakerImage = results.GetMakerImagePath(language);
								odc.Dirty = true;
							}
						}
					}

					// The editor is refreshed even when the dialog is cancelled.
					ObjectEditorApplication.Editor.Refresh();

				}
				else if ((Command)commandTag == Command.kEditAgeRatings)
				{
					// load resources
					ApplicationLocalisation localisation = ApplicationLocalisation.Instance;
					IObjectDef objDef = ObjectEditorApplication.Editor.CurrentObject;
					// Ratings live in the "legal" list of the component named "header". The object
					// name shown in the dialog also comes from that component.
					ObjectComponent header = objDef.GetComponent("header");
					SimpleAgeRatingData ageRatings = new SimpleAgeRatingData();

					// convert from header file format to age rating format
					ObjectHeaderToAgeRatingData(header, ageRatings);

					// create ui
					AgeRatingForm form = new AgeRatingForm(ageRatings, localisation.GetPhrase("Object Age Rating"), header.GetData("name").ToString(), objDef.Uuid.ToString(), localisation.GetPhrase("Save Object and Odc file"));

					// show ui
					if (form.ShowDialog() == DialogResult.OK)
					{
						// mark as dirty object and odc
						objDef.Odc.Dirty = true;
						// we're actually able to modify these
						AgeRatingDataToObjectHeader(ageRatings, header);
						// The object is written before validation runs, because the validator
						// reads the saved file at the object's local path.
						objDef.Write();

						// setup the validation framework
						m_framework.InputPath = ObjectEditorApplication.Editor.CurrentObject.Uri.LocalPath;
						// The validation log is placed in the same folder as the object file,
						// under the name the object manager defines.
						m_framework.LogFile = Path.Combine(Path.GetDirectoryName(m_framework.InputPath), ObjectManager.ValidationsFilename);
						m_framework.Configuration = m_configuration;
						// run validation and update validation UI
						ObjectValidation.Run(m_framework, Plugins.GetPlugin<Pridaren.Editors.Host.OutputService>(), false, false);
					}

					// update ui
					ObjectEditorApplication.Editor.Refresh();
				}
				else if ((Command)commandTag == Command.kEditRepertoires)
				{
					ApplicationLocalisation localisation = ApplicationLocalisation.Instance;
					IObjectDef objDef = ObjectEditorApplication.Editor.CurrentObject;

					// The repertoire dialog's result is not checked, and the editor is refreshed
					// however it closes.
					RepertoireEditorForm form = new RepertoireEditorForm(objDef);
					form.ShowDialog();

					// update ui
					ObjectEditorApplication.Editor.Refresh();
				}
				else if ((Command)commandTag == Command.kAddComponent)
				{
					// This add command, and the ones below, run first and enter the undo queue
					// only when Success is true. A cancelled or failed add leaves the queue
					// unchanged.
					AddComponent command = new AddComponent(ObjectEditorApplication.Editor.CurrentObject);
					command.Do();
					if (command.Success)
					{
						ObjectEditorApplication.Editor.Context.CommandQueue.Add(command);
					}
				}
				else if ((Command)commandTag == Command.kDeleteComponent)
				{
					// Deleting a component uses the standard delete command. Deleting a resource,
					// localisation item or list item does the same.
					ObjectStdEditCommands stdEditCmds = ObjectEditorApplication.Editor.Plugins.GetPlugin<ObjectStdEditCommands>();
					stdEditCmds.DoCommand(Pridaren.Editors.Services.StandardCommand.kDelete);
				}
				else if ((Command)commandTag == Command.kAddLocalResource)
				{
					AddLocalResource command = new AddLocalResource(ObjectEditorApplication.Editor.CurrentObject, m_outputService);
					command.Do();
					if (command.Success)
					{
						ObjectEditorApplication.Editor.Context.CommandQueue.Add(command);
					}
				}
				else if ((Command)commandTag == Command.kAddResourceOverride)
				{
					AddResourceOverride command = new AddResourceOverride(ObjectEditorApplication.Editor.SelectedResource);
					command.Do();
					if (command.Success)
					{
						ObjectEditorApplication.Editor.Context.CommandQueue.Add(command);
					}

				}
				else if ((Command)commandTag == Command.kDeleteResource)
				{
					ObjectStdEditCommands stdEditCmds = ObjectEditorApplication.Editor.Plugins.GetPlugin<ObjectStdEditCommands>();
					stdEditCmds.DoCommand(Pridaren.Editors.Services.StandardCommand.kDelete);
				}
				else if ((Command)commandTag == Command.kAddLocalisationItem)
				{
					AddLocalisationItem command = new AddLocalisationItem(ObjectEditorApplication.Editor.CurrentObject);
					command.Do();
					if (command.Success)
					{
						ObjectEditorApplication.Editor.Context.CommandQueue.Add(command);
					}
				}
				else if ((Command)commandTag == Command.kDeleteLocalisationItem)
				{
					ObjectStdEditCommands stdEditCmds = ObjectEditorApplication.Editor.Plugins.GetPlugin<ObjectStdEditCommands>();
					stdEditCmds.DoCommand(Pridaren.Editors.Services.StandardCommand.kDelete);
				}
				else if ((Command)commandTag == Command.kAddListItem)
				{
					AddListItem command = new AddListItem(ObjectEditorApplication.Editor.CurrentObject, ObjectEditorApplication.Editor.SelectedObjectList);
					command.Do();
					if (command.Success)
					{
						ObjectEditorApplication.Editor.Context.CommandQueue.Add(command);
					}

				}
				else if ((Command)commandTag == Command.kDeleteListItem)
				{
					ObjectStdEditCommands stdEditCmds = ObjectEditorApplication.Editor.Plugins.GetPlugin<ObjectStdEditCommands>();
					stdEditCmds.DoCommand(Pridaren.Editors.Services.StandardCommand.kDelete);

				}
				else if((Command)commandTag == Command.kViewOnPS3)
				{
					string sCaption = "PS3 Preview Error";

					string sProjectRoot = Home.Core.PathUtils.GetProjectRoot();

					// This is plain concatenation, so the path has a separator before "Build/"
					// only if the project root ends with one.
					string sProfilerPath = sProjectRoot + "Build/";
					sProfilerPath = Home.Core.PathUtils.GetNormalizedPath(sProfilerPath);
					// If the environment variable is unset, a message is shown and nothing else
					// happens. No folder is created and no process is started.
					string sSNPath = System.Environment.GetEnvironmentVariable("SN_PS3_PATH");
					if (sSNPath == null)
					{
						MessageBox.Show("Could not find SN installation.", sCaption);
						return;
					}

					// The export folder is created under the build folder whenever it is missing.
					string sExportFolder = Path.Combine(sProfilerPath, "ObjectProfiler/");
					if (!Directory.Exists(sExportFolder))
					{
						Directory.CreateDirectory(sExportFolder);
					}

					string sRunInTMProgram = sSNPath + "/bin/ps3run.exe";
					sRunInTMProgram = Home.Core.PathUtils.GetNormalizedPath(sRunInTMProgram);
					sRunInTMProgram.Replace("//", "/");

					// move the self file to the root build directory as thats where the profiler expects
					// it to be when in develop mode (no copyConfig.xml)
					string sSelfFile = "HomeDeveloper.self";
					// The path is quoted so that a space in it does not split the argument. For
					// example, a build folder of C:/p/Build/ gives
					// "C:/p/Build/HomeDeveloper.self", with the quotes.
					string sSelfPath = "\"" + sProfilerPath + sSelfFile + "\""; // quotes for spaces in paths
					sSelfPath = Home.Core.PathUtils.GetNormalizedPath(sSelfPath);
					
					// The same build folder is used for both the -f and -h options. For example,
					// C:/p/Build/ gives -r -f "C:/p/Build/" -h "C:/p/Build/".
					string args_common = string.Format("-r -f \"{0}\" -h \"{0}\"", sProfilerPath);
					string args_selfPath = args_common + " " + sSelfPath;

					// determine what context it is
                    if (null != ObjectEditorApplication.Editor.CurrentObject.GetComponent("arcade_game"))
					{
						// Objects with an "arcade_game" component are launched with --game and
						// their UUID, and need no context.
						args_selfPath += " --game " + ObjectEditorApplication.Editor.CurrentObject.Uuid.ToString();
					}
					else
					{
						string args_uuid = " --object " + ObjectEditorApplication.Editor.CurrentObject.Uuid.ToString();
						string sContext = GetObjectContext(ObjectEditorApplication.Editor.CurrentObject);
						string arg_context = sContext;
						// An object with neither a clothing nor a furniture component gets a
						// warning and is not launched.
						if ("" != arg_context)
						{
							arg_context = "--context " + arg_context;
						}
						else
						{
							string sMessage = ApplicationLocalisation.Instance.GetPhrase("CannotPreviewWarning");
							MessageBox.Show(sMessage, sCaption);
							return;
						}

						// check for a defined rig to preview with
						if (sContext == "clothing")
						{
							// Clothing also passes the value of the metadata entry "rigs" after
							// --rig.
							arg_context += " --rig " + ObjectEditorApplication.Editor.CurrentObject.Metadata.GetData("rigs");
						}

						args_selfPath += args_uuid + " " + arg_context;
					}

					// The debugging settings come from the shared launch options form. The testkit
					// option chooses between two protocol and port pairs. The trailing slash is
					// trimmed so the quoted path does not end in a separator.
					if (m_launchOptionsForm.EnableLuaDebugging)
					{
						if (m_launchOptionsForm.RunOnTestkit)
						{
							args_selfPath += " --luaprotocol tcp --luaport 11111 --luadebugger \"" + sProfilerPath.TrimEnd('\\', '/') + "\"";
						}
						else
						{
							args_selfPath += " --luaprotocol deci3 --luaport 8530 --luadebugger \"" + sProfilerPath.TrimEnd('\\', '/') + "\"";
						}
					}

					// Start the child process.
					Process p = Process.Start(sRunInTMProgram, args_selfPath);

					// The preview process is started without waiting for it to finish, and the
					// editor is refreshed right away.
					ObjectEditorApplication.Editor.Refresh();
				}
                else if ((Command)commandTag == Command.kLaunchOptions)
                {
                    // This form is created once as a field, so its settings persist between
                    // openings and are read by the preview command.
                    m_launchOptionsForm.StartPosition = FormStartPosition.CenterParent;
                    m_launchOptionsForm.ShowDialog();
                }
            }
            catch (SystemException anEx)
            {
                MessageBox.Show(anEx.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
		}

        /// <summary>
        /// Clothing is checked first, so an object with both components gets "clothing". The empty
        /// result tells the preview command that no context applies.
        /// </summary>
        public static string GetObjectContext(IObjectDef objectDef)
		{
            if (objectDef.Components.ContainsKey("clothing")) { return "clothing"; }
            if (objectDef.Components.ContainsKey("furniture")) { return "furniture"; }

			return "";
		}


		/// <summary>
		/// Change the information in a menu or button.
		/// </summary>
		/// <param name="commandTag">The command that we're changing.</param>
		/// <param name="state">The new state.</param>
		public override void UpdateCommand(object commandTag, CommandState state)
		{
			// Only the list item and resource commands change their label. Every other tag keeps
			// the text set when it was registered.
			switch ((Command)commandTag)
			{
				case Command.kAddListItem:
					ObjectList aList = ObjectEditorApplication.Editor.SelectedObjectList;
					if (aList != null)
					{
						// The child element name is appended straight after the phrase, with no
						// separator added.
						state.Text = ApplicationLocalisation.Instance.GetPhrase("AddListItem") + aList.ChildName;
					}
					else
					{
						state.Text = ApplicationLocalisation.Instance.GetPhrase("AddListItemFull");
					}
					break;
				case Command.kDeleteResource:
                    if (ObjectEditorApplication.Editor.SelectedResource != null)
                    {
                        // The label switches to deleting an override only when the resource has
                        // overrides, one or more is selected in the override list, and that
                        // control is the active or last active one.
                        if (ObjectEditorApplication.Editor.SelectedResource.HasOverrides && ObjectEditorControlHost.GetControl<ResourceOverrideControl>().OverrideListView.SelectedItems.Count > 0 && ObjectEditorControlHost.ActiveOrLastActiveControl == ObjectEditorControlHost.GetControl<ResourceOverrideControl>())
                        {
                            state.Text = ApplicationLocalisation.Instance.GetPhrase("DeleteResourceOverride");
                        }
                        else
                        {
                            state.Text = ApplicationLocalisation.Instance.GetPhrase("DeleteResource");
                        }
                    }
					break;
				default: break;
			}

		}

		/// <summary>
		/// Each bag in the "legal" list is merged into the item with the same country code and
		/// rating system, or into a new item added at the end. Existing items with no matching bag
		/// are kept.
		/// </summary>
		private void ObjectHeaderToAgeRatingData(ObjectComponent header, IAgeRatingData data)
		{
			// get the list of age rating,country code pairs from the object headers "legal" table
			ObjectList ratingsList = (ObjectList)header.GetData("legal");

			foreach (object o in ratingsList)
			{
				// get the age rating data from this object bag
				ObjectBag ratingBag = o as ObjectBag;

				// find the matching age rating data
				AgeRatingDataItem ratingsData = null;
				foreach (AgeRatingDataItem rating in data.AgeRatingData)
				{
					if (rating.CountryCode == ratingBag["country"].ToString() && rating.RatingSystem == ratingBag["rating_system"].ToString())
					{
						ratingsData = rating;
						break;
					}
				}

				if (ratingsData == null)
				{
					ratingsData = new AgeRatingDataItem();
					data.AgeRatingData.Add(ratingsData);
				}

				// An empty country marks the default rating, which is stored with a null country
				// code.
				if (ratingBag["country"].ToString() == "")
				{
					ratingsData.Default = true;
					ratingsData.CountryCode = null;
				}
				else
				{
					ratingsData.Default = false;
					ratingsData.CountryCode = ratingBag["country"].ToString();
				}

				// the age rating system, e.g. ESRB
				ratingsData.RatingSystem = ratingBag["rating_system"].ToString();

				ratingsData.Rating = ratingBag["rating"].ToString();

				// These casts unbox the stored values, so both entries must hold boxed ints.
				ratingsData.MinimumAge = ((int)ratingBag["minimum_age"]);

				ratingsData.ParentalControlLevel = ((int)ratingBag["parental_control_level"]);
		
				// list of content descriptors
				ratingsData.ContentDescriptors.Clear();
				// Descriptors are split on the delimiter with empty parts dropped. For example,
				// "a,,b" gives [a, b] and an empty string gives an empty list.
				ratingsData.ContentDescriptors.AddRange(DelimitedStringToStringList(ratingBag["content_type"].ToString(), m_kContentDescriptorDelimiter));

				// additional content
				ratingsData.AdditionalData = ratingBag["additional_data"].ToString();
 
			}
		}

		/// <summary>
		/// The "legal" list is cleared and rebuilt with one "age_rating" bag per item, in the order
		/// of the list. Any ratings removed in the dialog therefore disappear from the header.
		/// </summary>
		private void AgeRatingDataToObjectHeader(IAgeRatingData data, ObjectComponent header)
		{
			// get the list of age rating,country code pairs from the object headers "legal" table
			IObjectDef def = header.Parent as IObjectDef;
			ObjectList ratingsList = (ObjectList)header.GetData("legal");
			ratingsList.Clear();

			foreach (AgeRatingDataItem item in data.AgeRatingData)
			{
				ObjectBag ratingBag = null;
				ratingBag = def.AddObjectBag("age_rating", ratingsList);

				if (item.Default)
				{
					// The default rating is written with an empty country, which the reverse
					// conversion reads back as the default.
					ratingBag["country"] = "";
				}
				else
				{
					ratingBag["country"] = item.CountryCode;
				}

				// the age rating system, e.g. ESRB
				// ok - as we are using resx language files to provide users with the meta data options the name of the key in the language file
				//      maps to the defined settings in the header file which enforces the servers XML validation.
				//      For this proejct we ensured the language files have the same spelling as the header file definitions.
				//      We didnt allow for the case into language files whereby the object dev hasn't made sure the definition exist in the header file !
				//      
				//      This should allow the header meta data definition (in this case there's only one selection eg. "ESRB" in "Unrated")
				//      to be changed without breaking the object dev process.
				if (item.RatingSystem == null)
				{
					// Null strings are written as empty strings, so the bag never holds null for
					// these entries.
					ratingBag["rating_system"] = "";
				}
				else
				{
					ratingBag["rating_system"] = item.RatingSystem;
				}

				// the age rating system, e.g. AAA
				if (item.Rating == null)
				{
					ratingBag["rating"] = "";
				}
				else
				{
					ratingBag["rating"] = item.Rating;
				}

				ratingBag["minimum_age"] = item.MinimumAge;
				ratingBag["parental_control_level"] = item.ParentalControlLevel;

				ratingBag["content_type"] = StringListToDelimitedString(item.ContentDescriptors, m_kContentDescriptorDelimiter);

				// additional content
				if (item.AdditionalData == null)
				{
					ratingBag["additional_data"] = "";
				}
				else
				{
					ratingBag["additional_data"] = item.AdditionalData;
				}
			}
		}

		private string StringListToDelimitedString(List<string> sz, string delimiter)
		{
			// For example, [a, b] with "," gives "a,b". An empty list gives "", which reads back
			// as an empty list.
			return String.Join(delimiter, sz.ToArray());
		}

		private List<string> DelimitedStringToStringList(string s, string delimiter)
		{
			string sz = s;
			// Splitting on a string array allows delimiters longer than one character.
			string[] parts = sz.Split(new string[] { delimiter }, StringSplitOptions.RemoveEmptyEntries);
			List<string> sz2 = new List<string>();
			sz2.AddRange(parts);
			return sz2;
		}

		/// <summary>
		/// The delimiter used in a string of delimited content descriptors.
		/// </summary>
		private static string m_kContentDescriptorDelimiter = ",";

	}

}

/*
 * Adds scene-specific commands and lifecycle handling to the editor's standard file commands:
 * editing the scene description (.sdc), editing age ratings, packaging the scene into an archive,
 * and opening the scene's folder. One PluginFramework instance is shared by load, save and export
 * validation, so each caller sets its InputPath, LogFile and Configuration before calling
 * SceneValidation.Run. Packaging runs asynchronously: DoCommand validates and starts asset
 * finding, the packager's callbacks write progress through WriteMessage, AssetFindComplete starts
 * the archive, and ArchiveComplete reports totals. While a package is in progress, m_canExport
 * disables the Package Scene command. Scene events are raised around open, save, package and
 * export, with the scene document as sender.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Serialization;
using AgeRating;
using AssetPackager;
using Home.Core;
using Home.Core.FileUtils;
using Home.Object;
using SceneInterfaces;
using SceneUpdaterLib;
using Home.Plugin;
using Home.Validation.Scene;
using Pridaren.Dom;
using Pridaren.Dom.Editors;
using Pridaren.Editors.Services;
using Pridaren.Utilities;
using SceneEditor.Settings;
using Game = Pridaren.Games.Editors.Internal.Game;
using GameObject = Pridaren.Games.Editors.Internal.GameObject;
using GameObjectFolder = Pridaren.Games.Editors.Internal.GameObjectFolder;

namespace SceneEditor
{
    /// <summary>
    /// Inherits the standard open, save and close behaviour, and overrides the command and document
    /// hooks to add scene validation, scene events and the extra commands.
    /// </summary>
    public class SceneFileCommands : StandardFileCommands
    {
        /// <summary>
        /// Raised for the scripts (016) with the scene document as sender.
        /// </summary>
        public event EventHandler OnSceneOpened, OnSceneSaving, OnSceneSaved, OnScenePackaging, OnScenePackaged, OnSceneExporting, OnSceneExported;

        /// <summary>
        /// Helper for raising the scene events; when nothing has subscribed, the handler is null
        /// and the call does nothing.
        /// </summary>
        private static void Raise(EventHandler handler, object sender)
        {
            if (handler != null)
                handler(sender, EventArgs.Empty);
        }

        #region Data
        /// <summary>
        /// Age rating data shared with AgeRatingForm, created on first use and then cleared and
        /// refilled from the scene each time the dialog opens, so it never carries ratings over
        /// from an earlier edit.
        /// </summary>
        SimpleAgeRatingData m_data;

        /// <summary>
        /// Kept in a field so that AssetFindComplete can start writing the archive on the same
        /// packager that found the assets.
        /// </summary>
        ScenePackager m_packager = null;
        /// <summary>
        /// Counted by WriteMessage from the "Warning: " and "Error: " prefixes and reset at the
        /// start of each package; ArchiveComplete reads them for the summary.
        /// </summary>
        int m_numWarnings = 0;
        int m_numErrors = 0;
        /// <summary>
        /// Log file for the current package: the scene path with ".scene" replaced, e.g.
        /// "levels/a.scene" gives "levels/a.log.txt".
        /// </summary>
        string m_logfile = null;

        /// <summary>
        /// Three separate configurations, one each for load, save and export, all holding the same
        /// validator, keys and output folder; they are swapped into the shared framework before
        /// each run.
        /// </summary>
        PluginConfiguration m_onLoadConfig;
        PluginConfiguration m_onSaveConfig;
        PluginConfiguration m_onExportConfig;
        PluginFramework m_pluginFramework;
        #endregion

        #region CommandClient
        /// <summary>
        /// Tags for this class's own commands; CanDoCommand and DoCommand tell them apart from
        /// StandardCommand tags by type.
        /// </summary>
        enum Command
        {
            kEditDescription,
            kExportScene,
            kEditAgeRatings,
            kExplore
        }
        enum Group
        {
            kEditDescriptionGroup
        }

        /// <summary>
        /// False while a package is being built, which disables Package Scene; it is set back to
        /// true when the dialog is cancelled, when validation fails, or in ArchiveComplete.
        /// </summary>
        bool m_canExport = true;

        /// <summary>
        /// Registers the four commands with this object as their client, then builds the validation
        /// setup; the base result is returned unchanged.
        /// </summary>
        protected override bool Init(global::Pridaren.Editors.Plugins.PluginDictionary plugins)
        {
            bool init = base.Init(plugins);

            CommandService.RegisterCommand(Command.kEditDescription,
                               StandardMenu.Edit,
                               Group.kEditDescriptionGroup,
                               "Edit Description",
                               "Edit the description file for the scene",
                               this);

            CommandService.RegisterCommand(Command.kEditAgeRatings,
                               StandardMenu.Edit,
                               Group.kEditDescriptionGroup,
                               "Edit Age Ratings",
                               "Edit the age ratings for the scene",
                               this);

            CommandService.RegisterCommand(Command.kExportScene,
                               StandardMenu.File,
                               StandardCommandGroup.PlugIn,
                               "Package Scene",
                               "Package the scene data into an archive.",
                               Keys.None,
                               Pridaren.Dom.Resources.PackageImage,
                               CommandVisibility.Menu | CommandVisibility.ToolBar,
                               this);

            CommandService.RegisterCommand(Command.kExplore,
                               StandardMenu.File,
                               StandardCommandGroup.PlugIn,
                               "Explore...",
                               "Open the folder where the scene is located",
                               this);

            // The one validator instance and its component keys are shared by all three
            // configurations.
            IPlugin validator = new SceneValidator();
            List<object> filterKeys = validator.ComponentKeys;
            // Validation output goes to the "build/" folder under the project root for load, save
            // and export alike.
            string onLoadOutputPath = Path.Combine(PathUtils.GetProjectRoot(), "build/");
            m_onLoadConfig = new PluginConfiguration();
            m_onLoadConfig.Add(validator,
                filterKeys,
                onLoadOutputPath);

            m_onSaveConfig = new PluginConfiguration();
            m_onSaveConfig.Add(validator,
                filterKeys,
                onLoadOutputPath);

            m_onExportConfig = new PluginConfiguration();
            m_onExportConfig.Add(validator,
                filterKeys,
                onLoadOutputPath);

            // Logging is enabled, which makes SceneValidation pass the LogFile to the results
            // form.
            m_pluginFramework = new PluginFramework();
            m_pluginFramework.EnableLogging = true;

            return init;
        }

        /// <summary>
        /// Each of the four scene commands needs an active document; any other tag is left to the
        /// base class.
        /// </summary>
        public override bool CanDoCommand(object commandTag)
        {
            if (commandTag is Command)
            {
                switch ((Command)commandTag)
                {
                    case Command.kEditDescription:
                        {
                            if (DomDocument.ActiveDocument != null)
                            {
                                return true;
                            }
                            return false;
                        }
                    case Command.kEditAgeRatings:
                        {
                            if (DomDocument.ActiveDocument != null)
                            {
                                return true;
                            }
                            return false;
                        }
                    case Command.kExportScene:
                        {
                            // Package Scene is also blocked while an earlier package has not
                            // finished (m_canExport is false).
                            if (DomDocument.ActiveDocument != null && m_canExport )
                            {
                                return true;
                            }
                            return false;
                        }
                    case Command.kExplore:
                        {
                            if (DomDocument.ActiveDocument != null)
                            {
                                return true;
                            }
                            return false;
                        }
                }
            }
            // Reached for tags that are not a Command, and for a Command value outside the four
            // handled cases.
            return base.CanDoCommand(commandTag);
        }

        /// <summary>
        /// Handles the scene commands and then passes every tag on to the base class, except when
        /// one of the early returns below ends the call first.
        /// </summary>
        public override void DoCommand(object commandTag)
        {
            if ( commandTag is StandardCommand && (StandardCommand)commandTag == StandardCommand.FileSave)
            {
                IDomDocument document = DomDocument.ActiveDocument;
                // A document that already has a path, is not dirty and is not untitled has nothing
                // to write, so a status message is shown and the method returns before the base
                // save runs.
                if (document.PathName != null && !document.Dirty && !IsUntitled(document))
                {
                    this.ShowStatus(ApplicationLocalisation.Instance.GetPhrase("No changes to save"));
                    return;
                }
            }
            else if (commandTag is Command)
            {
                switch ((Command)commandTag)
                {
                    case Command.kEditDescription:
                        {
                            // open form and load data
                            SceneDescription loadedDesc = LoadSceneDescription();
                            // The description object passed to the form is the same object saved
                            // below when the dialog returns OK; Cancel leaves the .sdc file
                            // untouched.
                            SdcForm sdcForm = new SdcForm(loadedDesc);
                            if (sdcForm.ShowDialog() == DialogResult.OK)
                            {
                                try
                                {
                                    // Only SystemException is caught here, and it is reported in a
                                    // message box instead of going through OnSaveException.
                                    this.SaveSceneDescription(loadedDesc);
                                }
                                catch (SystemException ex)
                                {
                                    MessageBox.Show("Error Saving Scene Description: " + ex.Message, "Error");
                                }
                            }
                        }
                        break;
                    case Command.kEditAgeRatings:
                        {

                            // Age ratings live as children of a game object with id "Scene
                            // Settings" inside the game's object folder.
                            DomCollection collection = DomDocument.ActiveDocument.MasterCollection;
                            Game game = collection.RootDomObject.CreateInterface<Game>();
                            GameObjectFolder objFolder = game.GetFolder<GameObjectFolder>();
                            DomObject sceneObj = objFolder.InternalObject.Collection.FindId("Scene Settings");
                            GameObject gObj;

                            // If the scene has no settings object yet, one is created, initialised
                            // and added to the folder, and the form starts with an empty data set.
                            if (sceneObj == null)
                            {
                                // create scene settings object and it's age ratings.
                                sceneObj = new DomObject(SceneSettings.Type);
                                sceneObj.SetAttribute("name", "Scene Settings");
                                gObj = sceneObj.CreateInterface<GameObject>();
                                GameObjectUtils.Inititialise(gObj);
                                objFolder.AddChild(sceneObj);

                                // create a new data set for the form.
                                m_data = new SimpleAgeRatingData();
                            }
                            else
                            {
                                gObj = sceneObj.CreateInterface<GameObject>();

                                // load the data set from the scene as attributes
                                if (m_data == null)
                                {
                                    m_data = new SimpleAgeRatingData();
                                }

                                // clear previous data
                                m_data.AgeRatingData.Clear();

                                // Each existing rating child is copied into a form item, so the
                                // dialog opens with the ratings currently stored in the scene.
                                IList<AgeRatingSettings> ratings = gObj.GetChildren<AgeRatingSettings>(SceneSettings.AgeRatingElement);
                                foreach (AgeRatingSettings rating in ratings)
                                {
                                    AgeRatingDataItem item = new AgeRatingDataItem();
                                    rating.CopyTo(item);
                                    m_data.AgeRatingData.Add(item);
                                }
                            }

                            // open the age rating for
                            AgeRatingForm form = new AgeRatingForm((IAgeRatingData)m_data,
                                "Edit Scene Age Rating", Path.GetFileName(DomDocument.ActiveDocument.PathName), "", "Save Scene and SDC file.");
                            // The scene and the .sdc are changed only when the form returns OK;
                            // Cancel leaves both untouched.
                            if (form.ShowDialog() == DialogResult.OK)
                            {
                                // clear the old age ratings
                                IList<AgeRatingSettings> oldRatings = gObj.GetChildren<AgeRatingSettings>(SceneSettings.AgeRatingElement);

                                // The children are copied into a separate list before removal, so
                                // the loop does not walk a list that removal could change.
                                List<AgeRatingSettings> delRatings = new List<AgeRatingSettings>(oldRatings);
                                foreach (AgeRatingSettings rating in delRatings)
                                {
                                    sceneObj.RemoveChild(rating.InternalObject);
                                }

                                // load the sdc so we can edit the age ratings
                                SceneDescription desc = LoadSceneDescription();
                                // Legal data is replaced rather than merged, so the .sdc ends up
                                // with exactly the ratings confirmed in the form.
                                desc.Legal = new List<LegalData>();

                                // Each confirmed item is written twice: as an AgeRatingSettings
                                // child in the scene, and as a LegalData entry in the description.
                                foreach (AgeRatingDataItem item in m_data.AgeRatingData)
                                {
                                    DomObject ratingObj = new DomObject(AgeRatingSettings.Type);
                                    AgeRatingSettings setting = ratingObj.CreateInterface<AgeRatingSettings>();
                                    setting.CopyFrom(item);
                                    gObj.AddChild(ratingObj);

                                    LegalData legalData = new LegalData();
                                    setting.CopyTo(legalData);
                                    desc.Legal.Add(legalData);
                                }
                                // Marking the document dirty makes sure Save writes it even when
                                // nothing else has changed.
                                DomDocument.ActiveDocument.Dirty = true;
                                try
                                {
                                    // The scene is saved first; if that throws, the .sdc is not
                                    // written, and the exception goes to OnSaveException.
                                    Save(DomDocument.ActiveDocument);
                                    SaveSceneDescription(desc);
                                }
                                catch (Exception ex)
                                {
                                    OnSaveException(ex);
                                }
                            }
                        }
                        break;
                    case Command.kExportScene:
                        {
                            // The export works on the file on disk, so an unsaved scene is
                            // rejected below with a message.
                            string scene = PathUtilities.GetActiveDocument(false);
                            // The counters are reset here so the summary from ArchiveComplete
                            // covers only this package.
                            m_numErrors = 0;
                            m_numWarnings = 0;
                            if (File.Exists(scene))
                            {
                                PackageMethod pkgMethod = PackageMethod.eIncludeBundles;
                                List<string> extra = new List<string>();

                                // Cleared before any dialog or validation runs; every early return
                                // below sets it back to true.
                                m_canExport = false;

                                // show assets included in other barz
                                if (Home.Core.Config.Instance.Profile == Home.Core.Config.ProfileType.Coder)
                                {
                                    // In the Coder profile the user picks, by lower-cased file
                                    // name, which of the scene's assets go into individual
                                    // archives; cancelling this dialog aborts the export.
                                    ExportOptions options = new ExportOptions();
                                    DomCollection collection = DomDocument.ActiveDocument.MasterCollection;
                                    DomObject folder = collection.RootDomObject.GetChild("assetFolder");
                                    IAssetFolder assetFolder = folder.CreateInterface<IAssetFolder>();
                                    foreach (IAsset asset in assetFolder.Assets)
                                    {
                                        options.AddListItem(Path.GetFileName(asset.SourceUri.LocalPath).ToLower());
                                    }

                                    // OK switches from bundled packaging to individual archives,
                                    // using the chosen names as their sources.
                                    if (options.ShowDialog() == DialogResult.OK)
                                    {
                                        pkgMethod = PackageMethod.eIndividualBars;
                                        extra.AddRange(options.FileNames);
                                    }
                                    else
                                    {
                                        m_canExport = true;
                                        return;
                                    }
                                }


                                // Export validation uses its own configuration, and the validation
                                // log sits next to the scene as validations.xml.
                                m_pluginFramework.InputPath = scene;
                                m_pluginFramework.LogFile = Path.Combine(Path.GetDirectoryName(scene), "validations.xml");
                                m_pluginFramework.Configuration = m_onExportConfig;
                                // With both flags true, errors or fatals show the results form
                                // with "proceed anyway" disabled; any result other than OK stops
                                // the export.
                                if (!SceneValidation.Run(m_pluginFramework, true, true))
                                {
                                    m_canExport = true;
                                    return;
                                }

                                // Any old log is deleted so the log holds only this run; if
                                // deletion fails, the new lines are appended after a warning.
                                m_logfile = scene.Replace(".scene", ".log.txt");
                                // delete any old logfile
                                if (File.Exists(m_logfile))
                                {
                                    try
                                    {
                                        File.Delete(m_logfile);
                                    }
                                    catch (Exception)
                                    {
                                        OutDevice.OutLine(MessageType.kWarning, string.Format("Problem deleting logfile {0}", m_logfile));
                                    }
                                }
                                OutDevice.OutLine(MessageType.kInformation, string.Format("Archiving: See log file for details {0}", m_logfile));


                                // Raised after validation has passed and just before the packager
                                // is created, so subscribers see only packages that actually
                                // start.
                                Raise(OnScenePackaging, DomDocument.ActiveDocument);
                                // The handlers are attached before FindAssetsAsync is called, so
                                // no progress or completion callback is missed.
                                m_packager = new ScenePackager(scene, PathUtilities.GetResourceRoot());
                                m_packager.OnAssetFindProgress += AssetFindProgress;
                                m_packager.OnAssetFindCompleted += AssetFindComplete;
                                m_packager.OnArchiveProgress += ArchiveProgress;
                                m_packager.OnArchiveCompleted += ArchiveComplete;
                                // Packages are copied to the configured output folder, and
                                // intermediate files are cleaned up.
                                m_packager.Options.ZipCopyDirectory = Home.Core.Config.Instance.PackageOutputFolder;
                                m_packager.Options.CleanUpFiles = true;
                                m_packager.Options.PackageMethod = pkgMethod;
                                m_packager.Options.IndividualBarSource.AddRange(extra);

                                // override the add source as deafult for Core build profile is false.
                                if (Home.Core.Config.Instance.Profile == Home.Core.Config.ProfileType.Coder)
                                {
                                    // Source files are left out in the Coder profile and included
                                    // in every other profile.
                                    m_packager.Options.AddSource = false;
                                }
                                else
                                {
                                    m_packager.Options.AddSource = true;
                                }
                                
                                // Returns control to the editor; the work continues in
                                // AssetFindProgress and AssetFindComplete.
                                m_packager.FindAssetsAsync();
                            }
                            else
                            {
                                MessageBox.Show("File does not exist, save file first.");
                            }
                        }
                        break;
                    case Command.kExplore:
                        {
                            // Explorer is started only when the scene's directory exists.
                            string path = Path.GetDirectoryName(DomDocument.ActiveDocument.PathName);
                            if (Directory.Exists(path))
                            {
                                System.Diagnostics.Process.Start("explorer.exe", path);
                            }
                        }
                        break;
                }
            }

            // Also reached after the scene commands above, so the base class sees every tag that
            // was not returned from early.
            base.DoCommand(commandTag);
        }
        #endregion

        /// <summary>
        /// Reads the .sdc that sits next to the active scene, or creates a new description when
        /// there is none.
        /// </summary>
        internal SceneDescription LoadSceneDescription()
        {
            string path = PathUtilities.GetActiveDocument(false);
            // The .sdc path is derived from the scene path, e.g. "levels/a.scene" gives
            // "levels/a.sdc".
            path = path.Replace(".scene", ".sdc");

            SceneDescription desc = null;
            if (File.Exists(path))
            {
                // load it
                XmlSerializer serializer = new XmlSerializer(typeof(SceneDescription));
                XmlTextReader reader = new XmlTextReader(path);
                // With no resolver, the reader does not load external resources referenced by the
                // file.
                reader.XmlResolver = null;
                desc = (SceneDescription)serializer.Deserialize(reader);

                // Adds an empty entry for every supported language that the file lacks, so callers
                // find data for each language after loading.
                foreach (string lang in ObjectManager.SupportedLanguages)
                {
                    SdcData sdcData = desc.GetData(lang);
                    if (sdcData == null)
                    {
                        sdcData = new SdcData();
                        sdcData.Language = lang;
                        desc.Data.Add(sdcData);
                    }
                }

                reader.Close();
            }
            else
            {
                // Used when no .sdc exists yet; saving it later creates the file.
                desc = SceneDescription.Create();
            }

            return desc;
        }

        /// <summary>
        /// Writes to the same .sdc path that LoadSceneDescription reads.
        /// </summary>
        private void SaveSceneDescription(SceneDescription desc)
        {
            string path = PathUtilities.GetActiveDocument(false);
            path = path.Replace(".scene", ".sdc");

            // With the flag set, the description's own Save method writes the file.
            bool useDomSerialiser = true;

            if (useDomSerialiser)
            {
                // use the dom serialiser to ensure entities are encoded in the sdc attributes as expected
                desc.Save(path);
            }
            else
            {
                XmlSerializer serializer = new XmlSerializer(typeof(SceneDescription));
                XmlWriterSettings xmlSettings = new XmlWriterSettings();
                xmlSettings.Indent = true;
                xmlSettings.Encoding = Encoding.UTF8;
                XmlWriter writer = XmlWriter.Create(path, xmlSettings);
                serializer.Serialize(writer, desc);
            }
        }

        #region package events

        /// <summary>
        /// Logs one packager message, both to the log file and to the output window; a leading
        /// "Error: " or "Warning: " is removed, sets the message type and adds one to the matching
        /// counter, e.g. "Error: missing a.dds" is shown as "missing a.dds" at error level.
        /// </summary>
        void WriteMessage(string msg)
        {
            MessageType type = MessageType.kInformation;
            if (msg.StartsWith("Error: "))
            {
                msg = msg.Remove(0, "Error: ".Length);
                type = MessageType.kError;
                ++m_numErrors;
            }
            else if (msg.StartsWith("Warning: "))
            {
                msg = msg.Remove(0, "Warning: ".Length);
                type = MessageType.kWarning;
                ++m_numWarnings;
            }

            // An access error is retried once, after making the log read-write; a second failure
            // is rethrown to the packager callback.
            int retries = 1;
            TextWriter tw = null;
            while (true)
            {
                try
                {
                    using (tw = new StreamWriter(m_logfile, true))
                    {
                        tw.WriteLine(msg);
                        tw.Flush();
                        break;
                    }
                }
                catch (UnauthorizedAccessException)
                {
                    if (retries == 0)
                    {
                        throw;
                    }
                    CopyUtils.SetReadWrite(m_logfile);
                    --retries;
                }
            }
            // Output happens only after the log write succeeds, with the prefix already removed.
            OutDevice.OutLine(type, msg);
        }

        /// <summary>
        /// Packager callback during asset finding; it is called again for each progress message.
        /// </summary>
        void AssetFindProgress(string msg)
        {
            WriteMessage(msg);
        }
        /// <summary>
        /// Second stage of packaging: once the assets are found, the archive directory is created
        /// if needed and archive writing starts.
        /// </summary>
        void AssetFindComplete()
        {
            string dir = PathUtilities.GetArchiveDirectory();
            if (!Directory.Exists(dir))
            {
                Directory.CreateDirectory(dir);
            }
            // The path is passed with backslashes, e.g. "out/archive" becomes "out\archive".
            m_packager.WriteArchiveAsync(dir.Replace("/", "\\"));
        }
        void ArchiveProgress(string msg)
        {
            WriteMessage(msg);
        }
        /// <summary>
        /// Final packager callback: reports the totals and re-enables packaging.
        /// </summary>
        void ArchiveComplete()
        {
            String msg = "";
            // The summary is given an "Error: " or "Warning: " prefix so that WriteMessage shows
            // it at the level of the worst problem seen.
            if (m_numErrors > 0)
            {
                msg = "Error: ";
            }
            else if (m_numWarnings > 0)
            {
                msg = "Warning: ";
            }
            msg += string.Format("*** Archive Complete with {0} errors and {1} warnings.\n", m_numErrors, m_numWarnings);
            if (m_numWarnings > 0 || m_numErrors > 0)
            {
                msg += "There were errors or warnings, archive may not have been built.\n";
            }
            WriteMessage(msg);

            // Re-enabled only here on the success path, so Package Scene stays disabled until the
            // archive callback arrives.
            m_canExport = true;
            Raise(OnScenePackaged, DomDocument.ActiveDocument);
        }
        #endregion

        /// <summary>
        /// Handles the two scene-specific open failures and leaves every other exception to the
        /// base class.
        /// </summary>
        protected override void OnOpenException(Exception ex)
        {
            if (ex is SceneDocumentVersionException)
            {
                SceneDocumentVersionException versionException = (ex as SceneDocumentVersionException);
                // The failed document is closed first; only an earlier-version file is offered an
                // upgrade, and any other version result just closes the document.
                this.Close(versionException.Document);
                SceneDocument.VersionResult result = versionException.Result;
                if (result == SceneDocument.VersionResult.kEarlierVersion)
                {
                    DialogResult dlgresult = MessageBox.Show(ex.Message + "\n Would you like to upgrade the file now? ( Note, this will overwrite your file with the newer version. ) ", "", MessageBoxButtons.YesNo);
                    if (dlgresult == DialogResult.Yes)
                    {
                        try
                        {
                            // If source control is available and the file is checked in, it is
                            // checked out before it is overwritten; an error here cancels the
                            // upgrade.
                            ISourceControlService service = LevelEditorApplication.Plugins.TryGetPlugin<ISourceControlService>();
                            if (service != null)
                            {
                                String path = versionException.Document.MasterCollection.Uri.LocalPath;
                                try
                                {
                                    Uri uri = new Uri(path);
                                    SourceControlStatus status = SourceControlStatus.Unknown;
                                    status = service.GetStatus(uri);
                                    if (status == SourceControlStatus.CheckedIn)
                                    {
                                        service.CheckOut(uri);
                                    }

                                }
                                catch (Exception exx)
                                {
                                    MessageBox.Show("There was an error while updating:\n" + exx.Message);
                                    return;
                                }

                            }
                            // The converter writes to a temporary file, which is copied over the
                            // scene only after conversion.
                            String tempFile = Path.GetTempFileName();
                            SceneUpdater updater = new SceneUpdater(versionException.DocumentPath, tempFile);
                            updater.Convert();
                            // No step written leaves the temp file empty; the scene is then kept.
                            if (new FileInfo(tempFile).Length > 0)
                                File.Copy(tempFile, versionException.DocumentPath, true);

                            // The upgraded file is reopened through the scene config editor, and
                            // OnDocumentLoaded then runs load validation and the opened event for
                            // it.
                            SceneConfigEditor cfgEditor = LevelEditorApplication.Plugins.GetPlugin<SceneConfigEditor>();
                            Uri newURI = new Uri(versionException.DocumentPath, UriKind.RelativeOrAbsolute);
                            DomCollection newCollection = cfgEditor.CreateCollection(newURI, false);

                            IDomDocument newDocument = cfgEditor.OpenDocument(newCollection, true);
                            if (newDocument != null)
                            {
                                OnDocumentLoaded(newDocument);
                            }
                        }
                        catch (SystemException exx)
                        {
                            MessageBox.Show("There was an error while updating:\n" + exx.Message);
                        }
                    }
                }
            }
            else if (ex is SceneNotUnderProjectRootException)
            {
                // The error is shown before the document is closed.
                MessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                SceneNotUnderProjectRootException spex = (SceneNotUnderProjectRootException)ex;
                this.Close(spex.Document);
            }
            else
            {
                base.OnOpenException(ex);
            }
        }

        /// <summary>
        /// The base load runs first, then OnSceneOpened is raised, then load validation runs.
        /// </summary>
        protected override void OnDocumentLoaded(IDomDocument document)
        {
            base.OnDocumentLoaded(document);
            Raise(OnSceneOpened, document);

            // don't run this on untitled file. all other files should have some form of path set.
            if (!IsUntitled(document))
            {
                // run the plugin validation, updates happen as well
                m_pluginFramework.InputPath = document.PathName;
                m_pluginFramework.LogFile = Path.Combine(Path.GetDirectoryName(document.PathName), "validations.xml");
                m_pluginFramework.Configuration = m_onLoadConfig;
                // The results are written to the output window only; no form is shown and the
                // return value is not used.
                SceneValidation.Run(m_pluginFramework, false, false);
            }
        }
        /// <summary>
        /// OnSceneSaving is raised before the base handling, so subscribers can change the document
        /// before it is written.
        /// </summary>
        protected override bool OnDocumentSaving(IDomDocument document)
        {
            Raise(OnSceneSaving, document);
            return base.OnDocumentSaving(document);
        }

        /// <summary>
        /// Save validation runs after the base handling and the saved event; its outcome does not
        /// change the returned value.
        /// </summary>
        protected override bool OnDocumentSaved(IDomDocument document)
        {
            bool ret = base.OnDocumentSaved(document);
            Raise(OnSceneSaved, document);

            // run the plugin validation and report any errors
            m_pluginFramework.InputPath = document.PathName;
            m_pluginFramework.LogFile = Path.Combine(Path.GetDirectoryName(document.PathName), "validations.xml");
            m_pluginFramework.Configuration = m_onSaveConfig;
            SceneValidation.Run(m_pluginFramework, false, false);

            return ret;
        }

        /// <summary>
        /// Returns false instead of throwing when saving fails; the exception is passed to
        /// OnSaveException.
        /// </summary>
        /// <summary>
        /// Writes the active scene (its .scene file) and, when asked, runs the export validation on
        /// it; false when the save or the validation fails. showResults shows the results form.
        /// </summary>
        public bool ExportToScene(bool showResults, bool validate)
        {
            // With no active document, the method returns false without raising any event.
            IDomDocument document = DomDocument.ActiveDocument;
            if (document == null)
                return false;
            Raise(OnSceneExporting, document);
            // Validation runs only when the save succeeded and the caller asked for it.
            bool succeeded = SafeSave(document);
            if (succeeded && validate)
            {
                m_pluginFramework.InputPath = document.PathName;
                m_pluginFramework.LogFile = Path.Combine(Path.GetDirectoryName(document.PathName), "validations.xml");
                m_pluginFramework.Configuration = m_onExportConfig;
                // showResults is used for both flags, so when shown, the results form also has
                // "proceed anyway" disabled.
                succeeded = SceneValidation.Run(m_pluginFramework, showResults, showResults);
            }
            // OnSceneExported is raised only when both the save and any requested validation
            // succeeded.
            if (succeeded)
                Raise(OnSceneExported, document);
            return succeeded;
        }

        /// <summary>
        /// Wraps Save so that callers get false instead of an exception.
        /// </summary>
        public bool SafeSave(IDomDocument document)
        {
            bool saveSuccess = false;
            try
            {
                saveSuccess = Save(document);
            }
            catch (Exception ex)
            {
                // The exception is handed to the base class's save-error handling, and saveSuccess
                // stays false.
                this.OnSaveException(ex);
            }
            return saveSuccess;
        }
    }
}

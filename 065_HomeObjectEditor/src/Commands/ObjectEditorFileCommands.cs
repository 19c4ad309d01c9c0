/*
 * Provides the object editor's File commands: opening an object by uuid, deleting it from disk and
 * from source control, opening its folder, packaging it into an archive, and source-control add,
 * check-out, check-in and refresh, plus its own handling of Save, Save As and New. Init registers
 * the commands, adding the source-control ones only when the configuration enables source control,
 * and builds one validation plugin configuration that Save and packaging both use. CanDoCommand
 * enables each command from the current object's state and per-file source-control status, and
 * DoCommand carries them out, passing any other standard command to the base class. Packaging is a
 * chain: DoCommand saves without validation, validates, then starts an asynchronous asset search
 * whose completion starts archive writing, whose progress messages are counted as errors or
 * warnings, and whose completion reports the totals and clears the packaging flag.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Diagnostics;
using System.IO;
using Pridaren.Dom;
using Pridaren.Dom.Editors;
using Pridaren.Editors.Services;
using Home.Plugin;
using AssetPackager;
using Home.Object;
using Home.Validation.Object;
using Home.Core;
using Home.ObjectDB;

namespace Home.ObjectEditor.Commands
{
    /// <summary>
    /// Command tags reach CanDoCommand and DoCommand either as the private Command enum or as
    /// StandardCommand, and both methods first branch on which of the two types the tag is.
    /// </summary>
    public class ObjectEditorFileCommands : Pridaren.Dom.Editors.StandardFileCommands
    {
        /// <summary>
        /// Raised for the scripts (030): Opening with the uuid about to open, the others with the
        /// object definition as sender.
        /// </summary>
        public event EventHandler OnObjectOpening, OnObjectOpened, OnObjectSaving, OnObjectSaved, OnObjectPackaging, OnObjectPackaged;

        /// <summary>
        /// Calls the handler with empty arguments only when something is subscribed; the useful
        /// data travels in sender, since EventArgs carries nothing.
        /// </summary>
        private void Raise(EventHandler handler, object sender)
        {
            if (handler != null)
                handler(sender, EventArgs.Empty);
        }

        /// <summary>
        /// Tags for this class's own commands. The last four are registered only when source
        /// control is configured.
        /// </summary>
        enum Command
        {
            kOpenObject,
            kDeleteObject,
            kExplore,
            kExport,
            
            kCheckOut,
            kCheckIn,
            kSourceControlAdd,
            kRefreshStatus,
        };

        /// <summary>
        /// Supplies the DOM collection and document that OpenObject builds for an object's editor
        /// file.
        /// </summary>
        ObjectDocumentEditor m_editor;
        /// <summary>
        /// Created anew for each packaging run; the four packaging callbacks read it.
        /// </summary>
        ObjectPackager m_packager;
        /// <summary>
        /// Obtained with TryGetPlugin, so it can be null; the delete command uses null to choose
        /// plain file deletion over source-control deletion.
        /// </summary>
        private ISourceControlService m_sourceControlService;
        private Pridaren.Editors.Host.OutputService m_output;
        /// <summary>
        /// Created on first use and then reused for later opens.
        /// </summary>
        private ObjectBrowserDialog m_browserForm;
        /// <summary>
        /// Runs the validation plugins for both Save and Export; its input path, log file and
        /// configuration are set again before each run.
        /// </summary>
        private PluginFramework m_pluginFramework;

        /// <summary>
        /// Per-run packaging tallies: reset when a package run starts, filled by ArchiveProgress
        /// and reported by ArchiveCompleted.
        /// </summary>
        private int m_archiveWarnings;
        private int m_archiveErrors;
        private List<string> m_errorMessages;
        private List<string> m_warningMessages;
        /// <summary>
        /// True from the start of an asset search until ArchiveCompleted. CanDoCommand disables
        /// Export while it is set, so a second run cannot replace m_packager or reset the tallies
        /// mid-run.
        /// </summary>
        private bool m_packaging;

        /// <summary>
        /// Save validates only while this is true. Export clears it around its own save because it
        /// then runs validation itself with different flags.
        /// </summary>
        private bool m_runvalidation = true;
        /// <summary>
        /// Built once in Init from the object validator's component keys and passed to the plugin
        /// framework on every validation run.
        /// </summary>
        private PluginConfiguration m_exportConfig;


        /// <summary>
        /// The plugins and message lists are set up before base.Init. The base result is only
        /// returned at the end, so command registration goes ahead even when it is false.
        /// </summary>
        protected override bool Init(Pridaren.Editors.Plugins.PluginDictionary plugins)
        {
            m_editor = plugins.GetPlugin<ObjectDocumentEditor>();
            m_sourceControlService = plugins.TryGetPlugin<ISourceControlService>();
            m_output=plugins.GetPlugin<Pridaren.Editors.Host.OutputService>();

            AutoNewDocument = false;

            m_errorMessages = new List<string>();
            m_warningMessages = new List<string>();

            bool bResult = base.Init(plugins);

            CommandService.RegisterCommand(
                Command.kExplore,
                StandardMenu.File,
                StandardCommandGroup.Edit,
                "Explore...",
                "Open the object folder in an explorer window",
                this);


            CommandService.RegisterCommand(
                Command.kDeleteObject,
                StandardMenu.File,
                StandardCommandGroup.Build,
                "Delete Object",
                "Delete Object",
                Keys.None,
                Pridaren.Dom.Resources.DeleteItemImage,
                CommandVisibility.ToolbarAndMenu,
                this);


            CommandService.RegisterCommand(
                Command.kExport,
                StandardMenu.File,
                StandardCommandGroup.Edit,
                "Package Object",
                "Package the object and resources into an archive",
                Keys.None,
                Pridaren.Dom.Resources.PackageImage,
                CommandVisibility.ToolbarAndMenu,
                this);

            // The source-control commands depend on the configured type, not on whether a
            // source-control plugin was found, so they can be registered while
            // m_sourceControlService is null.
            if(Home.Core.Config.Instance.SourceControl!=Home.Core.Config.SourceControlType.kNone)
            {
                RegisterSourceControlCommands();
            }

            m_pluginFramework=new PluginFramework();
            m_pluginFramework.EnableLogging = true;

            //Load the config from the validation plugins so that it caters for environment specific tests as defined by the schema
            m_exportConfig = new PluginConfiguration();
            IPlugin validator = new ObjectValidator();
            // Validation output goes to a "build" folder directly under the project root.
            string outputPath=Path.Combine(PathUtils.GetProjectRoot(), "build");
            // Registers the validator for its own component keys, which ties the tests that run to
            // the components the schema defines.
            m_exportConfig.Add(validator, validator.ComponentKeys, outputPath);

            return bResult;
        }

        /// <summary>
        /// Each label joins the localised "Source Control" phrase with a slash and a name, so all
        /// four share one prefix. Refresh Status alone is bound to F5.
        /// </summary>
        private void RegisterSourceControlCommands()
        {
            CommandService.RegisterCommand(
                Command.kSourceControlAdd,
                StandardMenu.File,
                StandardCommandGroup.Edit,
                ApplicationLocalisation.Instance.GetPhrase("Source Control") + "/Add Object",
                "Add all object files to Source Control",
                Keys.None,
                Images.SourceControlAdd,
                CommandVisibility.ToolbarAndMenu,
                this);

            CommandService.RegisterCommand(
                Command.kCheckOut,
                StandardMenu.File,
                StandardCommandGroup.Edit,
                ApplicationLocalisation.Instance.GetPhrase("Source Control") + "/Check Out",
                "Check out all object files",
                Keys.None,
                Images.SourceControlCheckOut,
                CommandVisibility.ToolbarAndMenu,
                this);

            CommandService.RegisterCommand(
                Command.kCheckIn,
                StandardMenu.File,
                StandardCommandGroup.Edit,
                ApplicationLocalisation.Instance.GetPhrase("Source Control") + "/Check In",
                "Check in all checked out object files for the selected object",
                Keys.None,
                Images.SourceControlCheckIn,
                CommandVisibility.ToolbarAndMenu,
                this);

            CommandService.RegisterCommand(
                Command.kRefreshStatus,
                StandardMenu.File,
                StandardCommandGroup.Edit,
                ApplicationLocalisation.Instance.GetPhrase("Source Control")+"/Refresh Status",
                "Refresh Source Control status for object",
                Keys.F5,
                Images.SourceControlRefresh,
                CommandVisibility.ToolbarAndMenu,
                this);
        }

        /// <summary>
        /// The file list is built before dispatch because the source-control cases need it. Those
        /// cases enable when any file has a matching status. With statuses Tracked, NotChecked,
        /// Tracked, for example, Add and Check Out are enabled and Check In is disabled.
        /// </summary>
        public override bool CanDoCommand(object commandTag)
        {
            Uri[] objectFiles = ObjectManager.GetObjectFilelist(ObjectEditorApplication.Editor.CurrentObject);

            if (commandTag is Command)
            {
                if ((Command)commandTag == Command.kOpenObject)
                {
                    return true;
                }
                else if ((Command)commandTag == Command.kDeleteObject)
                {
                    // Requires the editor file on disk, so an object that has never been saved
                    // cannot be deleted.
                    return ObjectEditorApplication.Editor.CurrentObject != null && DoesObjectExistOnDisk(ObjectEditorApplication.Editor.CurrentObject);
                }
                else if ((Command)commandTag == Command.kExplore)
                {
                    return ObjectEditorApplication.Editor.CurrentObject != null;
                }
                else if ((Command)commandTag == Command.kExport)
                {
                    // Also blocked while a package run is in progress, and for objects with no
                    // editor file on disk.
                    return ObjectEditorApplication.Editor.CurrentObject != null && !m_packaging && DoesObjectExistOnDisk(ObjectEditorApplication.Editor.CurrentObject);
                }
                else if ((Command)commandTag == Command.kSourceControlAdd)
                {
                    SourceControlStatus[] status = m_sourceControlService.GetStatus(objectFiles);
                    foreach (var s in status)
			        {
                        if (s == SourceControlStatus.NotChecked)
                        {
				            return true;
                        }
			        }
                    return false;
                }
                else if ((Command)commandTag == Command.kCheckIn)
                {
                    SourceControlStatus[] status = m_sourceControlService.GetStatus(objectFiles);
                    foreach (var s in status)
                    {
                        if (s == SourceControlStatus.CheckedOut || s==SourceControlStatus.OutOfDate)
                        {
                            return true;
                        }
                    }
                    return false;
                }
                else if ((Command)commandTag == Command.kCheckOut)
                {
                    SourceControlStatus[] status = m_sourceControlService.GetStatus(objectFiles);
                    foreach (var s in status)
                    {
                        if (s == SourceControlStatus.Tracked)
                        {
                            return true;
                        }
                    }
                    return false;
                }
                else if ((Command)commandTag == Command.kRefreshStatus)
                {
                    return ObjectEditorApplication.Editor.CurrentObject != null;
                }
            }
            else if (commandTag is StandardCommand)
            {
                if ((StandardCommand)commandTag == StandardCommand.Save)
                {
                    // Save is offered only when an object is open and has unsaved changes.
                    return ObjectEditorApplication.Editor.CurrentObject != null && ObjectEditorApplication.Editor.CurrentObject.Dirty;
                }
                else if ((StandardCommand)commandTag == StandardCommand.New || (StandardCommand)commandTag == StandardCommand.SaveAs)
                {
                    // New and Save As both need an open object that already has its editor file on
                    // disk.
                    return ObjectEditorApplication.Editor.CurrentObject != null && DoesObjectExistOnDisk(ObjectEditorApplication.Editor.CurrentObject);
                }
            }
            // Other standard commands, and any tag of neither type, fall through to the base
            // class.
            return base.CanDoCommand(commandTag);
        }

        private bool DoesObjectExistOnDisk(IObjectDef o)
        {
            Uri objectEditor = new Uri(o.Uri, ObjectManager.EditorFilename);
            if (File.Exists(objectEditor.LocalPath))
            {
                return true;
            }
            return false;
        }

        public void OpenObject(Uuid uuid)
        {
            // Raised before the existence check, so listeners see the uuid even when the open then
            // fails with an exception.
            Raise(OnObjectOpening, uuid);
            // Builds the editor file Uri from the object's Uri and a fixed file name, resolved
            // relative to the object Uri.
            Uri u = new Uri(ObjectManager.Instance.CreateObjectUri(uuid), "editor.oxml");

            if(!File.Exists(u.LocalPath))
            {
                // The message is the localised phrase with the full local path appended directly
                // after it.
                throw new FileNotFoundException(ApplicationLocalisation.Instance.GetPhrase("ErrorFileNotFound") + u.LocalPath);
            }

            // When either the collection or the document comes back null, nothing is opened and
            // the Opened event is not raised.
            DomCollection col = m_editor.CreateCollection(u, false);
            if (col != null)
            {
                var doc = m_editor.OpenDocument(col, true);

                if (doc != null)
                {
                    // Routes through OnDocumentLoaded, which raises the Opened event after the
                    // base handling.
                    OnDocumentLoaded(doc);
                }
            }
        }

        public override void DoCommand(object commandTag)
        {

            Uri[] objectFiles = ObjectManager.GetObjectFilelist(ObjectEditorApplication.Editor.CurrentObject);

            if (commandTag is ObjectEditorFileCommands.Command)
            {
                if ((Command)commandTag == Command.kOpenObject)
                {
                    // The dialog is created once and shown modally each time.
                    if (m_browserForm == null)
                    {
                        m_browserForm = new ObjectBrowserDialog();
                    }
                    m_browserForm.ShowDialog();
                    // Opens only when the dialog returned OK and an object was actually selected.
                    if (m_browserForm.DialogResult == DialogResult.OK && m_browserForm.SelectedObjectUuid != null)
                    {
                        OpenObject(m_browserForm.SelectedObjectUuid);
                    }
                }

                if ((Command)commandTag == Command.kDeleteObject)
                {
                    // Captured first because the current object is closed part-way through
                    // deletion.
                    Uuid uuid = ObjectEditorApplication.Editor.CurrentObject.Uuid;

                    // Only the source-control branch sets bResult, so the summary messages at the
                    // end of this command appear only on that branch.
                    bool bResult = false;
                    bool bDeleted = false;


                    if (m_sourceControlService != null)
                    {
                        DialogResult dr = MessageBox.Show(ApplicationLocalisation.Instance.GetPhrase("This will remove objects from source control.") + "\n" + ApplicationLocalisation.Instance.GetPhrase("Are you sure you want to delete this object? This operation cannot be undone."), "",
                            MessageBoxButtons.YesNo);
                        if (dr == DialogResult.Yes)
                        {
                            bResult = true;
                            SourceControlStatus[] status = m_sourceControlService.GetStatus(objectFiles);
                            List<Uri> toDelete = new List<Uri>();

                            // When a file's status is Unknown, the statuses of all files are
                            // refreshed and the whole array is fetched again before that same
                            // index is tested. Any checked-out or out-of-date file cancels the
                            // deletion, but the loop carries on so that every blocking file gets
                            // reported.
                            for (int i = 0; i < status.Length; i++)
                            {
                                if (status[i] == SourceControlStatus.Unknown)
                                {
                                    m_sourceControlService.RefreshStatus(objectFiles);
                                    status = m_sourceControlService.GetStatus(objectFiles);
                                }

                                if (status[i] == SourceControlStatus.CheckedOut || status[i] == SourceControlStatus.OutOfDate)
                                {
                                    string msg = ApplicationLocalisation.Instance.GetPhrase("Cannot delete object, some files not checked in: ") + objectFiles[i];
                                    MessageBox.Show(msg);
                                    m_output.Out(Pridaren.Utilities.MessageType.Error, msg+"\n");
                                    bResult = false;
                                }
                            }

                            if (bResult)
                            {
                                // The header name is read before the object is closed because the
                                // check-in message needs it afterwards.
                                string s=ObjectEditorApplication.Editor.CurrentObject.GetComponent("header").GetData("name").ToString();
                                // The active document is marked unchanged before it is closed.
                                Pridaren.Dom.Editors.DomDocument.ActiveDocument.Dirty = false;
                                ObjectEditorApplication.Editor.CloseCurrentObject();

                                // Tracked files are deleted through source control and collected
                                // for one check-in. NotChecked files are deleted from disk
                                // directly. Files with any other status are left alone.
                                for (int i = 0; i < status.Length; i++)
                                {
                                    if (status[i] == SourceControlStatus.Tracked)
                                    {
                                        m_sourceControlService.Delete(objectFiles[i]);
                                        toDelete.Add(objectFiles[i]);
                                        m_output.Out(Pridaren.Utilities.MessageType.Info, ApplicationLocalisation.Instance.GetPhrase("Delete file: ") + objectFiles[i].LocalPath + "\n");
                                    }
                                    else if (status[i] == SourceControlStatus.NotChecked)
                                    {
                                        try
                                        {
                                            File.Delete(objectFiles[i].LocalPath);
                                            m_output.Out(Pridaren.Utilities.MessageType.Info, ApplicationLocalisation.Instance.GetPhrase("Delete file: ") + objectFiles[i].LocalPath + "\n");
                                        }
                                        catch(Exception ex)
                                        {
                                            // A failed file delete is reported and the loop
                                            // continues with the remaining files.
                                            MessageBox.Show(ex.Message);
                                            m_output.Out(Pridaren.Utilities.MessageType.Error, ex.Message);
                                        }
                                    }
                                }

                                // One check-in records all source-control deletions, with the
                                // object name and uuid in the message.
                                m_sourceControlService.CheckIn(toDelete,"[ObjectEditor] - Deleted Object \"" + s+ "\" : " + uuid.ToString());
                                try
                                {
                                    // bDeleted becomes true only when the object manager's delete
                                    // succeeds. On access denied it stays false, so the error
                                    // summary is shown below.
                                    ObjectManager.Instance.DeleteObject(uuid);
                                    bDeleted = true;
                                }
                                catch (UnauthorizedAccessException e1)
                                {
                                    string msg = string.Format("{0} : {1}", ApplicationLocalisation.Instance.GetPhrase("AccessDenied"), e1.Message);
                                    m_output.Out(Pridaren.Utilities.MessageType.Error, msg);
                                }
                                ObjectEditorApplication.Editor.ObjectBrowser.Refresh();
                            }
                        }
                    }
                    else
                    {
                        DialogResult dr = MessageBox.Show(ApplicationLocalisation.Instance.GetPhrase("Are you sure you want to delete this object? This operation cannot be undone."), "",
                            MessageBoxButtons.YesNo);
                        if (dr == DialogResult.Yes)
                        {
                            // Each file is deleted separately, and a failure is shown without
                            // stopping the loop. The object's cache entry is cleared on every
                            // pass.
                            foreach (Uri u in objectFiles)
                            {
                                try
                                {
                                    File.Delete(u.LocalPath);
                                    m_output.Out(Pridaren.Utilities.MessageType.Info, ApplicationLocalisation.Instance.GetPhrase("Delete file: ") + u.LocalPath + "\n");
                                }
                                catch (Exception ex)
                                {
                                    MessageBox.Show(ex.Message);
                                    m_output.Out(Pridaren.Utilities.MessageType.Error, ex.Message+"\n");
                                }
                                ObjectManager.Instance.ClearCache(uuid);
                            }

                            // The object's folder is its uuid string under the object folder.
                            string path = Path.Combine(ObjectManager.ObjectFolder, uuid.ToString());

                            try
                            {
                                //If empty, delete the parent folder                        
                                string[] files = Directory.GetFiles(path, "*", SearchOption.AllDirectories);
                                // The folder is removed only when no files remain in it at any
                                // depth. bDeleted is set whether or not the folder was removed.
                                if (files.Length == 0)
                                {
                                    Directory.Delete(path, true);
                                }
                                bDeleted = true;
                            }
                            catch
                            {
                                //already been cleaned up.
                            }
                            // Closed only after the files are gone, and only when the user
                            // confirmed.
                            ObjectEditorApplication.Editor.CloseCurrentObject();
                        }
                    }

                    // Success and failure are each reported both in a message box and in the
                    // output window.
                    if (bResult)
                    {
                        if (bDeleted)
                        {
                            MessageBox.Show(ApplicationLocalisation.Instance.GetPhrase("ObjectDeleted"), "Object Editor", MessageBoxButtons.OK, MessageBoxIcon.Information);
                            m_output.Out(Pridaren.Utilities.MessageType.Info, ApplicationLocalisation.Instance.GetPhrase("ObjectDeleted"));
                        }
                        else
                        {
                            MessageBox.Show(ApplicationLocalisation.Instance.GetPhrase("ErrorsDeletingObject"), ApplicationLocalisation.Instance.GetPhrase("Error"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                            m_output.Out(Pridaren.Utilities.MessageType.Error, ApplicationLocalisation.Instance.GetPhrase("ErrorsDeletingObject"));
                        }
                    }
                }
                if ((Command)commandTag == Command.kExplore)
                {
                    // The path is quoted so that a folder path containing spaces reaches the shell
                    // as one argument.
                    ProcessStartInfo psi = new ProcessStartInfo("explorer.exe", "\"" + ObjectEditorApplication.Editor.CurrentObject.Uri.LocalPath + "\"");
                    Process.Start(psi);
                }
                else if ((Command)commandTag == Command.kExport)
                {
                    // Saves with the Save-time validation suppressed, because the export runs its
                    // own validation right after. The flag is restored straight after the save.
                    m_runvalidation = false;
                    Save(Pridaren.Dom.Editors.DomDocument.ActiveDocument);
                    m_runvalidation = true;
                    m_pluginFramework.InputPath=ObjectEditorApplication.Editor.CurrentObject.Uri.LocalPath;
                    // The validation log file sits in the directory part of the object's local
                    // path.
                    m_pluginFramework.LogFile=Path.Combine(Path.GetDirectoryName(m_pluginFramework.InputPath), ObjectManager.ValidationsFilename);
                    m_pluginFramework.Configuration=m_exportConfig;

                    try
                    {
                        // If plugin processing throws, the error is shown and the command returns
                        // before m_packaging is set, so Export stays available.
                        m_pluginFramework.ProcessPlugins();
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show(ex.Message, ApplicationLocalisation.Instance.GetPhrase("Error"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                        m_output.Out(Pridaren.Utilities.MessageType.Error, ex.Message);
                        return;
                    }

                    // Packaging starts only when this validation run reports success.
                    if(ObjectValidation.Run(m_pluginFramework, m_output, true,true))
                    {
                        // Browser updates stay disabled until ArchiveCompleted turns them back on.
                        ObjectEditorApplication.Editor.ObjectBrowser.DisableUpdates();
                        // Instantiate the Packager object.
                        m_archiveErrors = 0;
                        m_archiveWarnings = 0;
                        m_errorMessages.Clear();
                        m_warningMessages.Clear();

                        string objectfile = ObjectEditorApplication.Editor.CurrentObject.Uri.LocalPath;
                        string resourceFolder = ObjectManager.ResourceRoot;
                        string schemaFolder = ObjectManager.SchemaFolder;

                        Raise(OnObjectPackaging, ObjectEditorApplication.Editor.CurrentObject);
                        // A new packager is made for each run, so the handlers below are attached
                        // to a fresh instance each time.
                        m_packager = new ObjectPackager(objectfile, resourceFolder, schemaFolder);
                
                        m_packager.OnAssetFindProgress += new OnAssetFindProgressDelegate(FindAssetsProgress);
                        m_packager.OnAssetFindCompleted += new OnAssetFindCompletedDelegate(FindAssetsCompleted);
                        m_packager.OnArchiveProgress += new OnAssetFindProgressDelegate(ArchiveProgress);
                        m_packager.OnArchiveCompleted += new OnAssetFindCompletedDelegate(ArchiveCompleted);
                        // The finished archive is copied to the configured package output folder,
                        // and the packager is asked to clean up its files.
                        m_packager.Options.ZipCopyDirectory = Home.Core.Config.Instance.PackageOutputFolder;
                        m_packager.Options.CleanUpFiles = true;
                        // Under the external profile the packager is told not to add source.
                        if(Config.Instance.Profile==Config.ProfileType.kExternal)
                        {
                            m_packager.Options.AddSource = false;
                        }

                        // Set before the asynchronous start so that CanDoCommand disables Export
                        // at once.
                        m_packaging = true;

                        // Returns immediately; the run continues in FindAssetsCompleted.
                        m_packager.FindAssetsAsync();
                    }
                }

                else if ((Command)commandTag == Command.kSourceControlAdd)
                {
                    // Each NotChecked file is added separately and logged with its Uri.
                    SourceControlStatus[] status=m_sourceControlService.GetStatus(objectFiles);
                    List<Uri> toAdd = new List<Uri>();
			
                    for (int i = 0; i < status.Length;i++)
			        {
                        if (status[i] == SourceControlStatus.NotChecked)
                        {
                            m_sourceControlService.Add(objectFiles[i]);
                            m_output.Out(Pridaren.Utilities.MessageType.Info,ApplicationLocalisation.Instance.GetPhrase("Add to source control")+" "+objectFiles[i]+"\n");
                        }
			        }
                }

                else if ((Command)commandTag == Command.kCheckIn)
                {
                    // Checked-out and out-of-date files go into a single check-in whose message
                    // holds the object's header name and uuid, for example [ObjectEditor] - Edit
                    // "Chair" - followed by the uuid.
                    SourceControlStatus[] status = m_sourceControlService.GetStatus(objectFiles);
                    List<Uri> toCheckIn = new List<Uri>();
			
                    for (int i = 0; i < status.Length;i++)
			        {
                        if (status[i] == SourceControlStatus.CheckedOut || status[i]==SourceControlStatus.OutOfDate)
                        {
                            toCheckIn.Add(objectFiles[i]);
                        }
			        }

                    string s=ObjectEditorApplication.Editor.CurrentObject.GetComponent("header").GetData("name").ToString();
                    string comp = "[ObjectEditor] - Edit \"" + s+ "\" - " + ObjectEditorApplication.Editor.CurrentObject.Uuid.ToString();
                    m_sourceControlService.CheckIn(toCheckIn, comp);
                    // The message is logged even when no file qualified for check-in.
                    m_output.Out(Pridaren.Utilities.MessageType.Info, ApplicationLocalisation.Instance.GetPhrase("Check In")+" "+comp+"\n");
                }

                else if ((Command)commandTag == Command.kCheckOut)
                {
                    // Every Tracked file is checked out individually.
                    SourceControlStatus[] status = m_sourceControlService.GetStatus(objectFiles);
                    for (int i = 0; i < status.Length; i++)
                    {
                        if (status[i] == SourceControlStatus.Tracked)
                        {
                            m_sourceControlService.CheckOut(objectFiles[i]);
                            m_output.Out(Pridaren.Utilities.MessageType.Info,ApplicationLocalisation.Instance.GetPhrase("Check Out")+" "+objectFiles[i].LocalPath+"\n");
                        }
                    }
                }

                else if ((Command)commandTag == Command.kRefreshStatus)
                {
                    // Refreshes the status of all the object's files; CanDoCommand reads the
                    // refreshed statuses on later calls.
                    m_sourceControlService.RefreshStatus(objectFiles);
                }
            }
            else if (commandTag is StandardCommand)
            {
                StandardCommand s = (StandardCommand)commandTag;
                switch (s)
                {
                    // New only clears the browser selection and returns, so the base New handling
                    // is not run.
                    case StandardCommand.New:
                        ObjectEditorApplication.Editor.ObjectBrowser.SelectedUuid=null;
                        return;
                    case StandardCommand.SaveAs:
                        SaveAsForm f = new SaveAsForm(ObjectEditorApplication.Editor.CurrentObject);
                        if (f.ShowDialog() == DialogResult.OK)
                        {
                            if (f.SelectedUuid != null)
                            {              
                                try
                                {
                                    // Realtime database updates are off while the copy is written.
                                    // On failure they are turned back on before returning; on
                                    // success they are turned back on after the rename and browser
                                    // refresh.
                                    HomeObjectDBManager.Instance.DisableRealtimeUpdates();
                                    ObjectEditorApplication.Editor.CurrentObject.WriteAs(f.SelectedUuid);
                                }
                                catch (Exception e1)
                                {
                                    HomeObjectDBManager.Instance.EnableRealtimeUpdates();
                                    MessageBox.Show("Error saving: " + e1.Message, "Error");
                                    return;
                                }
                                // The new copy is loaded by its uuid, given the name from the
                                // dialog, and written a second time so that the rename is stored.
                                IObjectDef obj=ObjectManager.Instance.GetObject(f.SelectedUuid);
                                ObjectComponent header=obj.GetComponent("header");
                                header.SetValue("name",f.NewName);
                                obj.Write();
                                ObjectEditorApplication.Editor.ObjectBrowser.RefreshSync();
                                // Selects the new copy in the browser after a synchronous refresh,
                                // so the selection targets an entry that already exists.
                                ObjectEditorApplication.Editor.ObjectBrowser.SelectedUuid = obj.Uuid;
                                HomeObjectDBManager.Instance.EnableRealtimeUpdates();
                            }
                        }
                        return;
                }
            }
            // Other standard commands, such as Save, Open and Close, are left to the base class.
            base.DoCommand(commandTag);

            // After the base command, the first open document without a path has its master
            // collection Uri resolved with the editor filename. Only that first document is
            // changed.
            foreach (IDomDocument d in Pridaren.Dom.Editors.DomDocument.OpenDocuments)
            {
                if (d.PathName == null)
                {
                    //if the object has been copied to a new object, so it has never been saved, the edit changes are missinng
                    //if we are editing the new copy, we need to remove the object browser selection to force a refresh
                    ObjectEditorApplication.Editor.ObjectBrowser.SelectedUuid = null;
                    d.MasterCollection.Uri = new Uri(d.MasterCollection.Uri,ObjectManager.EditorFilename);

                    break;
                }
            }
        }

        /// <summary>
        /// Forwards each asset-search message to the output window as an information line.
        /// </summary>
        protected void FindAssetsProgress(string msg)
        {
            Pridaren.Editors.Host.OutputService output =ObjectEditorApplication.Editor.Plugins.GetPlugin<Pridaren.Editors.Host.OutputService>();
            output.Out(Pridaren.Utilities.MessageType.Info, msg + "\n");
        }

        //This is called by the Background Worker when FindAssetsAsync has completed. 
        //It starts generating the Archive.
        protected void FindAssetsCompleted()
        {
            Uri objectlocation = ObjectEditorApplication.Editor.CurrentObject.Uri;
            // The archive goes into an "Archive/" subfolder of the object's folder, and the folder
            // is created if it is missing.
            string outputPath2 = PathUtils.Simplify(Path.Combine(objectlocation.LocalPath, "Archive/"));
            if (!Directory.Exists(outputPath2))
            {
                Directory.CreateDirectory(outputPath2);
            }

            // Starts the second asynchronous stage; its progress and completion arrive in
            // ArchiveProgress and ArchiveCompleted.
            m_packager.WriteArchiveAsync(outputPath2);
        }

        //Gets fired when each asset is packaged. Prints a message saying which asset has been packaged currently.
        //Does not delete any files in the export directory.
        protected void ArchiveProgress(string msg)
        {
            Pridaren.Editors.Host.OutputService output = ObjectEditorApplication.Editor.Plugins.GetPlugin<Pridaren.Editors.Host.OutputService>();
            // Messages are sorted by a case-insensitive prefix. "Warning: x" counts as a warning
            // and "ERROR: y" as an error; anything else is plain information.
            if (msg.ToLower().StartsWith("error:"))
            {
                output.Out(Pridaren.Utilities.MessageType.Error, msg + "\n");
                m_errorMessages.Add(msg);
                m_archiveErrors++;
            }
            else if (msg.ToLower().StartsWith("warning:"))
            {
                output.Out(Pridaren.Utilities.MessageType.Warning, msg + "\n");
                m_warningMessages.Add(msg);
                m_archiveWarnings++;
            }
            else
            {
                output.Out(Pridaren.Utilities.MessageType.Info, msg + "\n");
            }
        }

        //Handles remaining processing and prints out an overall summary of the packaging process.
        protected void ArchiveCompleted()
        {
            Pridaren.Editors.Host.OutputService output = ObjectEditorApplication.Editor.Plugins.GetPlugin<Pridaren.Editors.Host.OutputService>();

            // Warnings and errors are listed again after the header so that they appear together
            // in one summary.
            output.Out(Pridaren.Utilities.MessageType.Info, "Package Summary:\n");

            foreach (string msg in m_warningMessages)
            {
                output.Out(Pridaren.Utilities.MessageType.Warning, msg + "\n");
            }

            foreach (string msg in m_errorMessages)
            {
                output.Out(Pridaren.Utilities.MessageType.Error, msg + "\n");
            }

            // With two errors and one warning this prints "2" followed by the localised "Errors",
            // then "1" followed by the localised "Warnings".
            output.Out(Pridaren.Utilities.MessageType.Info, string.Format("{0} {1}, {2} {3}\n", m_archiveErrors, ApplicationLocalisation.Instance.GetPhrase("Errors"), m_archiveWarnings, ApplicationLocalisation.Instance.GetPhrase("Warnings")));

            // Any error or warning counts as a failed package.
            if (m_archiveErrors > 0 || m_archiveWarnings > 0)
            {
                output.Out(Pridaren.Utilities.MessageType.Info, ApplicationLocalisation.Instance.GetPhrase("There were errors or warnings") + "\n");
                //failed so remove the archive folder
                Uri objectlocation = ObjectEditorApplication.Editor.CurrentObject.Uri;
                try
                {
                    // The delete is not recursive, so it removes the Archive folder only when that
                    // folder is empty; a non-empty folder raises the IOException caught below and
                    // stays in place.
                    Directory.Delete(PathUtils.Simplify(Path.Combine(objectlocation.LocalPath, "Archive/")));
                }
                catch (IOException)
                {
                    //expect this to fail if not empty
                }
            }
            else
            {
                output.Out(Pridaren.Utilities.MessageType.Info, ApplicationLocalisation.Instance.GetPhrase("Archive Complete")+"\n");
            }

            // Clearing the flag lets CanDoCommand enable Export again; browser updates are
            // re-enabled before listeners hear that packaging finished.
            m_packaging = false;

            ObjectEditorApplication.Editor.ObjectBrowser.EnableUpdates();
            Raise(OnObjectPackaged, ObjectEditorApplication.Editor.CurrentObject);

        }
        

        protected override void OnDocumentLoaded(IDomDocument document)
        {
            // The base handling runs first, so the Opened event fires after the document has been
            // loaded.
            base.OnDocumentLoaded(document);
            Raise(OnObjectOpened, ObjectEditorApplication.Editor.CurrentObject);
        }

        public override bool Save(IDomDocument document)
        {

            // The uuid is taken from the document's master collection Uri. When none can be
            // derived, the save fails with no events raised and nothing written.
            Uuid uuid = ObjectManager.GetUuidFromObjectUri(document.MasterCollection.Uri);
            if (uuid == null)
            {
                return false;
            }

            IObjectDef obj=ObjectManager.Instance.GetObject(uuid);
            // Listeners are told before the object definition is written, and that write happens
            // before the base class saves the document.
            Raise(OnObjectSaving, obj);
            obj.Write();
            
            // The editor and browser are refreshed and the saved object reselected before the base
            // save runs.
            ObjectEditorApplication.Editor.Refresh();
            ObjectEditorApplication.Editor.ObjectBrowser.RefreshSync();
            ObjectEditorApplication.Editor.ObjectBrowser.SelectedUuid = obj.Uuid;

            bool bResult=base.Save(document);
            // Saved is raised only when the base save succeeds.
            if (bResult)
                Raise(OnObjectSaved, obj);

            // Validation runs after a successful save unless an export has switched it off. Its
            // results go to the same log file beside the object that packaging uses.
            if (bResult && m_runvalidation)
            {
                m_pluginFramework.InputPath = ObjectEditorApplication.Editor.CurrentObject.Uri.LocalPath;
                m_pluginFramework.LogFile = Path.Combine(Path.GetDirectoryName(m_pluginFramework.InputPath), ObjectManager.ValidationsFilename);
                m_pluginFramework.Configuration = m_exportConfig;

                ObjectValidation.Run(m_pluginFramework, m_output, false, false);
            }
        
            return bResult;
        }
    }
}

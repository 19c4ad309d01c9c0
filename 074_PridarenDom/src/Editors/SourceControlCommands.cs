/*
 * Adds source control commands (add, check out, check in, get latest, revert, refresh status) to
 * the DOM editor and keeps each repository collection's read-only flag in step with its source
 * control status. Init finds the source control service, subscribes to its status event and to the
 * repository's change events, marks checked-in collections read-only and registers the commands.
 * Command availability and execution share the same helpers: DoCommand calls them with doing false
 * to test the logical selection, and DoAfterCommand calls them with doing true to act on it. Edits
 * to a read-only, checked-in collection lead to an automatic check-out through the TestCheckedIn
 * overloads.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;

using Pridaren.Collections;
using Pridaren.Editors.Models;
using Pridaren.Editors.PropertyEditing;

using Pridaren.Dom.Editors.Internal;
using Pridaren.Editors.Plugins;
using Pridaren.Editors.Services;

namespace Pridaren.Dom.Editors
{
    public class SourceControlCommands : EditorCommandPlugin
    {
        /// <summary>
        /// When true, value edits and edits to non-mutable attributes in a read-only, checked-in
        /// collection check its file out automatically; the child insert and remove path through
        /// the two-argument TestCheckedIn does not read this flag.
        /// </summary>
        public bool CheckoutOnEdit
        {
            get { return m_checkoutOnEdit; }
            set { m_checkoutOnEdit = value; }
        }

        /// <summary>
        /// Returns false before any event is hooked when base initialization fails or no
        /// ISourceControlService plugin is found.
        /// </summary>
        protected override bool Init(PluginDictionary plugins)
        {
            if (!base.Init(plugins))
                return false;

            m_sourceControlService = plugins.TryGetPlugin<ISourceControlService>();
            if (m_sourceControlService == null)
                return false;

            // Status changes reported by the service flip collection read-only flags in
            // sourceControl_StatusChanged.
            m_sourceControlService.StatusChanged += new EventHandler<SourceControlEventArgs>(sourceControl_StatusChanged);

            m_repository = DomEditor.Repository;
            // The four change handlers route edits to TestCheckedIn; CollectionInserted applies
            // the same read-only rule as the loop below to collections added later.
            m_repository.AttributeChanging += new EventHandler<AttributeEventArgs>(repository_AttributeChanging);
            m_repository.ChildRemoving += new EventHandler<ChildEventArgs>(repository_ChildRemoving);
            m_repository.ChildInserting += new EventHandler<ChildEventArgs>(repository_ChildInserting);
            m_repository.ValueChanging += new EventHandler<ValueEventArgs>(repository_ValueChanging);
            m_repository.CollectionInserted += new EventHandler<CollectionEventArgs>(repository_CollectionInserted);

            // Only collections already in the repository are handled here; collections in any
            // status other than CheckedIn keep their current read-only flag.
            foreach (DomCollection collection in m_repository)
            {
                SourceControlStatus status = m_sourceControlService.GetStatus(collection.Uri);
                if (status == SourceControlStatus.CheckedIn)
                {
                    collection.IsReadOnly = true;
                }
            }


            //Register Source Control specific commands
            CommandServices.RegisterCommand(
                CommandService,
                Command.Add,
                StandardMenu.File,
                StandardCommandGroup.FileOther,
                Localization.SourceControl + "/" + Localization.Add,
                Localization.AddToSourceControl,
                Keys.None,
                Resources.DocumentAddImage,
                CommandVisibility.ApplicationMenu,
                this);

            // Each command is registered with this plugin as handler and its Command value as tag,
            // which DoCommand and DoAfterCommand switch on; all go under a Source Control submenu
            // path in the File menu.
            CommandServices.RegisterCommand(
                CommandService,
                Command.CheckIn,
                StandardMenu.File,
                StandardCommandGroup.FileOther,
                Localization.SourceControl + "/" + Localization.CheckIn,
                Localization.CheckIn,
                Keys.None,
                Resources.DocumentLockImage,
                CommandVisibility.ApplicationMenu,
                this);

            CommandServices.RegisterCommand(
                CommandService,
                Command.CheckOut,
                StandardMenu.File,
                StandardCommandGroup.FileOther,
                Localization.SourceControl + "/" + Localization.CheckOut,
                Localization.CheckOut,
                Keys.None,
                Resources.DocumentCheckOutImage,
                CommandVisibility.ApplicationMenu,
                this);

            CommandServices.RegisterCommand(
                CommandService,
                Command.Sync,
                StandardMenu.File,
                StandardCommandGroup.FileOther,
                Localization.SourceControl + "/" + Localization.GetLatestVersion,
                Localization.GetLatestVersion,
                Keys.None,
                Resources.DocumentGetLatestImage,
                CommandVisibility.ApplicationMenu,
                this);

            CommandServices.RegisterCommand(
                CommandService,
                Command.Revert,
                StandardMenu.File,
                StandardCommandGroup.FileOther,
                Localization.SourceControl + "/" + Localization.Revert,
                Localization.RevertAddOrCheckOut,
                Keys.None,
                Resources.DocumentRevertImage,
                CommandVisibility.ApplicationMenu,
                this);

            CommandServices.RegisterCommand(
                CommandService,
                Command.Refresh,
                StandardMenu.File,
                StandardCommandGroup.FileOther,
                Localization.SourceControl + "/" + Localization.RefreshStatus,
                Localization.RefreshStatus,
                Keys.None,
                Resources.DocumentRefreshImage,
                CommandVisibility.ApplicationMenu,
                this);


            return true;
        }

        /// <summary>
        /// With doing true it returns true without acting, so the work runs only in DoAfterCommand;
        /// with doing false it asks the matching helper whether the command applies to the current
        /// editor. Tags that are not Command values yield false.
        /// </summary>
        protected override bool DoCommand(object commandTag, DomEditor editor, bool doing)
        {
            if (doing)
                return true;

            if (commandTag is Command)
            {
                switch ((Command)commandTag)
                {
                    case Command.Refresh:
                        return DoRefresh(editor, false);
                    case Command.Add:
                        return DoAdd(editor, false);
                    case Command.CheckOut:
                        return DoCheckOut(editor, false);
                    case Command.CheckIn:
                        return DoCheckIn(editor, false);
                    case Command.Sync:
                        return DoSync(editor, false);
                    case Command.Revert:
                        return DoRevert(editor, false);
                }
            }

            return false;
        }

        /// <summary>
        /// Performs the command by calling the same helper with doing true and ignoring its result;
        /// the direct cast expects a Command tag.
        /// </summary>
        protected override void DoAfterCommand(object commandTag, DomEditor editor)
        {
            switch ((Command)commandTag)
            {
                case Command.Refresh:
                    DoRefresh(editor, true);
                    break;
                case Command.Add:
                    DoAdd(editor, true);
                    break;
                case Command.CheckOut:
                    DoCheckOut(editor, true);
                    break;
                case Command.CheckIn:
                    DoCheckIn(editor, true);
                    break;
                case Command.Sync:
                    DoSync(editor, true);
                    break;
                case Command.Revert:
                    DoRevert(editor, true);
                    break;
            }
        }

        /// <summary>
        /// Offers all six commands in a context menu only when the clicked item is a DomObject that
        /// can expose ISourceControlled; any other target gets EmptyCommandList.
        /// </summary>
        public override IEnumerable<object> GetPopupCommandTags(object target, object clicked)
        {
            DomObject clickedObject = clicked as DomObject;
            if (clickedObject != null && clickedObject.CanCreateInterface<ISourceControlled>())
                return m_commands;

            return EmptyCommandList;
        }

        /// <summary>
        /// Finds the collection whose Uri equals the event's Uri and stops at the first match.
        /// CheckedOut, Added and Deleted make it writable, CheckedIn makes it read-only, and any
        /// other status leaves the flag unchanged.
        /// </summary>
        private void sourceControl_StatusChanged(object sender, SourceControlEventArgs e)
        {
            foreach (DomCollection collection in m_repository)
            {
                Uri uri = collection.Uri;
                if (uri == e.Uri)
                {
                    switch (e.Status)
                    {
                        case SourceControlStatus.CheckedOut:
                        case SourceControlStatus.Added:
                        case SourceControlStatus.Deleted:
                            collection.IsReadOnly = false;
                            break;
                        case SourceControlStatus.CheckedIn:
                            collection.IsReadOnly = true;
                            break;
                    }
                    break;
                }
            }
        }

        private void repository_AttributeChanging(object sender, AttributeEventArgs e)
        {
            // Attributes whose meta attribute is mutable never trigger a check-out.
            if (e.MetaAttribute.Mutable)
                return;

            TestCheckedIn(e.DomObject);
        }

        private void repository_ValueChanging(object sender, ValueEventArgs e)
        {
            TestCheckedIn(e.DomObject);
        }

        /// <summary>
        /// Insertions and removals use the overload that tests both the parent's and the child's
        /// meta element.
        /// </summary>
        private void repository_ChildInserting(object sender, ChildEventArgs e)
        {
            TestCheckedIn(e.Parent, e.MetaElement);
        }

        private void repository_ChildRemoving(object sender, ChildEventArgs e)
        {
            TestCheckedIn(e.Parent, e.MetaElement);
        }

        /// <summary>
        /// Collections added after Init follow the same rule as the startup loop: checked in means
        /// read-only.
        /// </summary>
        private void repository_CollectionInserted(object sender, CollectionEventArgs e)
        {
            SourceControlStatus status = m_sourceControlService.GetStatus(e.NewCollection.Uri);
            if (status == SourceControlStatus.CheckedIn)
            {
                e.NewCollection.IsReadOnly = true;
            }
        }

        /// <summary>
        /// Tags for the six commands; each maps to one Do helper in both DoCommand and
        /// DoAfterCommand.
        /// </summary>
        private enum Command
        {
            Add,
            CheckOut,
            CheckIn,
            Sync,
            Revert,
            Refresh
        }

        /// <summary>
        /// With doing false the command is available whenever the editor is not empty. With doing
        /// true it gathers the file path of every object in AllObjects that can expose
        /// ISourceControlled, refreshes them in one service call, and reports whether any were
        /// found.
        /// </summary>
        private bool DoRefresh(DomEditor editor, bool doing)
        {
            if (!doing)
                return !editor.IsEmpty;

            List<Uri> uris = new List<Uri>();
            foreach (Path<DomObject> path in editor.AllObjects)
            {
                GetSourceControlledUri(path, uris);
            }

            m_sourceControlService.RefreshStatus(uris);
            return uris.Count > 0;
        }

        /// <summary>
        /// Only the last object of the path is tested; objects sharing a file add the same Uri
        /// again.
        /// </summary>
        private static void GetSourceControlledUri(Path<DomObject> path, List<Uri> uris)
        {
            ISourceControlled obj = path.Last.CreateInterface<ISourceControlled>();
            if (obj != null)
            {
                uris.Add(obj.FilePath);
            }

        }

        /// <summary>
        /// Available only when the selection holds at least one source-controlled item and every
        /// one is NotControlled or Unknown; a single controlled item makes the whole command
        /// unavailable. With doing true each file is passed to the service's Add within the same
        /// loop.
        /// </summary>
        private bool DoAdd(DomEditor editor, bool doing)
        {
            List<ISourceControlled> sourceControlled = GetSourceControlled(editor);
            if (sourceControlled.Count == 0)
                return false;

            foreach (ISourceControlled sc in sourceControlled)
            {
                SourceControlStatus status = GetStatus(sc);
                if (status == SourceControlStatus.NotControlled || status == SourceControlStatus.Unknown)
                {
                    if (doing)
                        m_sourceControlService.Add(sc.FilePath);
                }
                else return false;
            }

            return true;
        }

        /// <summary>
        /// Same pattern as DoAdd, but every selected item must be CheckedIn; one CheckedIn and one
        /// CheckedOut item together make the command unavailable.
        /// </summary>
        private bool DoCheckOut(DomEditor editor, bool doing)
        {
            List<ISourceControlled> sourceControlled = GetSourceControlled(editor);
            if (sourceControlled.Count == 0)
                return false;

            foreach (ISourceControlled sc in sourceControlled)
            {
                SourceControlStatus status = GetStatus(sc);
                if (status == SourceControlStatus.CheckedIn)
                {
                    if (doing)
                        m_sourceControlService.CheckOut(sc.FilePath);
                }
                else return false;
            }

            return true;
        }

        /// <summary>
        /// Needs the service to allow check-in and every selected item to be in a status other than
        /// CheckedIn, NotControlled or Unknown, such as CheckedOut or Added.
        /// </summary>
        private bool DoCheckIn(DomEditor editor, bool doing)
        {
            if (!m_sourceControlService.AllowCheckIn)
                return false;

            List<ISourceControlled> sourceControlled = GetSourceControlled(editor);
            if (sourceControlled.Count == 0)
                return false;

            foreach (ISourceControlled sc in sourceControlled)
            {
                SourceControlStatus status = GetStatus(sc);
                if (status == SourceControlStatus.CheckedIn || status == SourceControlStatus.NotControlled || status == SourceControlStatus.Unknown)
                {
                    return false;
                }
            }

            // Dirty collections are written first so the files handed to the check-in dialog hold
            // the editor's latest changes; items without a collection are skipped.
            if (doing)
            {
                foreach (ISourceControlled isourceControlled in sourceControlled)
                {
                    DomCollection collection = isourceControlled.Collection;
                    if (collection != null && DomEditorContext.IsCollectionDirty(collection))
                    {
                        collection.Write(null);
                    }
                }

                // The service and the selected items are handed to CheckInForm, which is shown
                // modally.
                CheckInForm cif = new CheckInForm(m_sourceControlService, sourceControlled);
                cif.ShowDialog();
            }
            return true;
        }

        /// <summary>
        /// Available only when every selected item is CheckedIn and none is already synched. With
        /// doing true each file gets its latest version and its collection is reloaded so the
        /// editor shows the fetched content.
        /// </summary>
        private bool DoSync(DomEditor editor, bool doing)
        {
            List<ISourceControlled> sourceControlled = GetSourceControlled(editor);
            if (sourceControlled.Count == 0)
                return false;

            foreach (ISourceControlled sc in sourceControlled)
            {
                SourceControlStatus status = GetStatus(sc);
                if (status != SourceControlStatus.CheckedIn)
                {
                    return false;
                }
                if (m_sourceControlService.IsSynched(sc.FilePath))
                {
                    return false;
                }
                if (doing)
                {
                    m_sourceControlService.GetLatestVersion(sc.FilePath);
                    Reload(sc);
                }
            }

            return true;
        }

        /// <summary>
        /// Requires every selected item to be Added or CheckedOut.
        /// </summary>
        private bool DoRevert(DomEditor editor, bool doing)
        {
            List<ISourceControlled> sourceControlled = GetSourceControlled(editor);
            if (sourceControlled.Count == 0)
                return false;

            foreach (ISourceControlled sc in sourceControlled)
            {
                SourceControlStatus status = GetStatus(sc);
                if (status != SourceControlStatus.Added && status != SourceControlStatus.CheckedOut)
                {
                    return false;
                }
            }

            if (doing)
            {
                // The answer only gates checked-out files: an Added file is reverted even when the
                // user answers No, while a CheckedOut file is reverted only on Yes. Each reverted
                // file's collection is then reloaded.
                DialogResult result = MessageBox.Show(Localization.RevertWarning, Localization.ProceedWithRevert, MessageBoxButtons.YesNo);
                foreach (ISourceControlled sc in sourceControlled)
                {
                    SourceControlStatus status = GetStatus(sc);
                    if (result == DialogResult.Yes || status == SourceControlStatus.Added)
                    {
                        m_sourceControlService.Revert(sc.FilePath);
                        Reload(sc);
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Virtual so subclasses can choose which items the commands act on; by default it keeps
        /// each logically selected path whose last object can expose ISourceControlled, in
        /// selection order, and returns an empty list when none can.
        /// </summary>
        protected virtual List<ISourceControlled> GetSourceControlled(DomEditor editor)
        {
            List<ISourceControlled> sourceControlled = new List<ISourceControlled>();
            foreach (Path<DomObject> path in editor.LogicalSelection)
            {
                ISourceControlled sc = path.Last.CreateInterface<ISourceControlled>();
                if (sc != null)
                {
                    sourceControlled.Add(sc);
                }
            }
            return sourceControlled;
        }

        /// <summary>
        /// Checks out the file of the object's collection when automatic check-out is on, the
        /// object's meta element is not mutable, and the collection is read-only and CheckedIn.
        /// Objects without a collection are ignored.
        /// </summary>
        private void TestCheckedIn(DomObject obj)
        {
            if (!CheckoutOnEdit)
                return;
            DomCollection col = obj.Collection;
            if (col != null)
            {
                Uri uri = col.Uri;
                // Ignore mutable elements - no need to check out files in memory
                if (!obj.MetaElement.Mutable && col.IsReadOnly && m_sourceControlService.GetStatus(uri) == SourceControlStatus.CheckedIn)
                {
                    m_sourceControlService.CheckOut(uri);
                }
            }
        }
        /// <summary>
        /// Skips mutable parents or mutable child types, then applies the same read-only and
        /// CheckedIn test to the parent's collection.
        /// </summary>
        private void TestCheckedIn(DomObject parent, DomMetaElement childMeta)
        {
            if (parent.MetaElement.Mutable || childMeta.Mutable)
                return;

            DomCollection col = parent.Collection;
            if (col != null)
            {
                Uri uri = col.Uri;
                if (col.IsReadOnly && m_sourceControlService.GetStatus(uri) == SourceControlStatus.CheckedIn)
                {
                    m_sourceControlService.CheckOut(uri);
                }
            }
        }

        /// <summary>
        /// A null FilePath gives Unknown, which DoAdd treats as addable and the other commands
        /// reject; otherwise a Uri is rebuilt from its LocalPath for the lookup.
        /// </summary>
        private SourceControlStatus GetStatus(ISourceControlled sourceControlled)
        {
            Uri fileName = sourceControlled.FilePath;
            if (fileName != null)
                return (m_sourceControlService.GetStatus(new Uri(fileName.LocalPath)));
            return SourceControlStatus.Unknown;
        }

        /// <summary>
        /// Items without a collection are left alone.
        /// </summary>
        private void Reload(ISourceControlled sourceControlled)
        {
            DomCollection col = sourceControlled.Collection;
            if (col != null)
            {
                col.Reload();
            }
        }

        /// <summary>
        /// GetPopupCommandTags returns this array as it stands, in this order.
        /// </summary>
        private object[] m_commands =
        {
            Command.Add,
            Command.CheckOut,
            Command.CheckIn,
            Command.Sync,
            Command.Revert,
            Command.Refresh
        };

        private ISourceControlService m_sourceControlService;
        private DomRepository m_repository;
        /// <summary>
        /// Backs CheckoutOnEdit; starts true.
        /// </summary>
        private bool m_checkoutOnEdit = true;
    }
}

/*
 * Coordinates a search for objects and the user's pending changes to them. Search builds a Finder
 * with a resource filter over the filter string and runs it asynchronously; progress and
 * completion come back through the finder's events. On completion, the handler keeps only UUIDs
 * whose object loads and has a component for the searched type, then rebuilds the Edit list
 * through Load. SetExportType moves each entry between None, New, Edit and Delete and refreshes
 * the BindingSource, while CommitAll turns those actions into writes and deletes through
 * ObjectManager. Every public event has explicit add and remove accessors over a private delegate
 * field, which the raising code checks for null before invoking.
 */
namespace Home.Object.Controls.ObjectListEditor
{
    using Home.Dcc.Object;
    using Home.Editors;
    using Home.Object;
    using Home.Object.Controls.Properties;
    using Home.Object.Search;
    using Pridaren.Dom;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using System.IO;
    using System.Text;
    using System.Windows.Forms;

    /// <summary>
    /// The center of the search and object editing process.  This class co-ordinates
    /// the act of finding a list of UUIDs matching a search and loading them
    /// into a bindable list, so the user knows which objects to edit.
    ///
    /// Also keeps track of what the user wants done with each object
    /// (add, edit, delete, revert) and commits those changes through
    /// the ObjectManager.
    /// </summary>
    public class EditManager
    {
        /// <summary>
        /// Bound to _exports in the constructor; SetExportType calls ResetBindings on whichever
        /// instance this field holds after each change.
        /// </summary>
        private BindingSource _bindingSource = new BindingSource();
        /// <summary>
        /// Set from each SearchInfo passed to Search; the completion handler matches components
        /// against _currentSearchInfo.ObjectType instead.
        /// </summary>
        private Home.Dcc.Object.ObjectType _objectType;
        /// <summary>
        /// The entries shown to the user. Add keeps UUIDs unique, Load appends without checking,
        /// and a completed search clears the list before loading.
        /// </summary>
        private SortedBindingList<Edit> _exports = new SortedBindingList<Edit>();
        /// <summary>
        /// Starts as a default SearchInfo, so RedoSearch before any Search runs a search with that
        /// default.
        /// </summary>
        private SearchInfo _currentSearchInfo = new SearchInfo();
        /// <summary>
        /// Replaced by a new Finder on every Search; the completion handler reads results through
        /// this field, so from the most recently created finder.
        /// </summary>
        private Finder _finder;

        /// <summary>
        /// Type of object we're editing
        /// </summary>
        public Home.Dcc.Object.ObjectType ObjectType
        {
            get { return this._objectType; }
            set { this._objectType = value; }
        }

        /// <summary>
        /// We have to use a local _exports and then bind them here otherwise the form designer complains
        /// </summary>
        public BindingSource BindingSource
        {
            get { return this._bindingSource; }
            set { this._bindingSource = value; }
        }

        /// <summary>
        /// Get a list of UUIDs in the current search
        /// </summary>
        public System.Collections.Generic.List<Uuid> GetUuids()
        {
            // Returns an empty list, not null, when nothing is loaded; the order is that of
            // enumerating _exports.
            System.Collections.Generic.List<Uuid> uuids = new System.Collections.Generic.List<Uuid>();

            foreach (Edit exportInfo in this._exports)
            {
                uuids.Add(exportInfo.Uuid);
            }
            return uuids;
        }

        /// <summary>
        /// Get a dictionary of the different types of stuff cached,
        /// and the number of each type in the dictionary.
        /// </summary>
        public Dictionary<EditType, int> GetSummary()
        {
            // Only actions that occur get a key, so callers must use ContainsKey or TryGetValue
            // rather than indexing. Example: actions New, Delete, Delete give {New: 1, Delete: 2}.
            Dictionary<EditType, int> summary = new Dictionary<EditType, int>();

            foreach (Edit exportInfo in this._exports)
            {
                if (summary.ContainsKey(exportInfo.Action))
                    summary[exportInfo.Action]++;
                else
                    summary.Add(exportInfo.Action, 1);
            }
            return summary;
        }

        /// <summary>
        /// routine to write out a file with the uuid and name of each entry
        /// </summary>
        public void WriteOut(string file)
        {
            // Passing false truncates any existing file; each entry becomes one line of Uuid, a
            // tab and Name, ended by AppendLine's newline.
            System.IO.StreamWriter streamWriter = new StreamWriter(file, false);
            StringBuilder output = new StringBuilder();

            foreach (Edit exportInfo in this._exports)
        {
                output.AppendLine(exportInfo.Uuid.ToString() + "\t" + exportInfo.Name);
            }

            streamWriter.Write(output.ToString());
            streamWriter.Close();
        }

        /// <summary>
        /// Ties the list to the BindingSource and registers a DomXmlPersister built with "oxml"; an
        /// exception from either step is swallowed, and one from the binding also skips the
        /// registration.
        /// </summary>
        public EditManager()
        {
            try
            {
                // Bind it
                _bindingSource.DataSource = _exports;

                // we need an xml persister
                DomPersister.RegisterPersister(new DomXmlPersister("oxml"));
            }
            catch (Exception) { } // Just in case for the designer...
        }

        #region Events Handling
        /// <summary>
        /// Each event below follows one pattern: a public delegate type, a private field holding
        /// the subscribers, and add and remove accessors that lock this instance while combining or
        /// removing the handler. The lock keeps concurrent subscribes and unsubscribes from
        /// overwriting each other's result.
        /// </summary>
        public delegate void SearchStartedEventHandler(object sender);
        private SearchStartedEventHandler SearchStartedEvent;
        public event SearchStartedEventHandler SearchStarted
        {
            add
            {
                lock (this)
                {
                    this.SearchStartedEvent += value;
                }
            }
            remove
            {
                lock (this)
                {
                    this.SearchStartedEvent -= value;
                }
            }
        }

        /// <summary>
        /// Raised from the finder's ProgressChanged with its ProgressPercentage.
        /// </summary>
        public delegate void SearchProgressChangedEventHandler(object sender, int percent);
        private SearchProgressChangedEventHandler SearchProgressChangedEvent;
        public event SearchProgressChangedEventHandler SearchProgressChanged
        {
            add
            {
                lock (this)
                {
                    this.SearchProgressChangedEvent += value;
                }
            }
            remove
            {
                lock (this)
                {
                    this.SearchProgressChangedEvent -= value;
                }
            }
        }

        /// <summary>
        /// numFound is the count after the component filter, and phrase is the filter string of the
        /// stored search.
        /// </summary>
        public delegate void SearchCompletedEventHandler(object sender, int numFound, string phrase);
        private SearchCompletedEventHandler SearchCompletedEvent;
        public event SearchCompletedEventHandler SearchCompleted
        {
            add
            {
                lock (this)
                {
                    this.SearchCompletedEvent += value;
                }
            }
            remove
            {
                lock (this)
                {
                    this.SearchCompletedEvent -= value;
                }
            }
        }

        /// <summary>
        /// Raised only by Add, before the New entry is inserted; it does not fire when the UUID is
        /// already listed.
        /// </summary>
        public delegate void ObjectAddingEventHandler(object sender, Uuid uuid);
        private ObjectAddingEventHandler ObjectAddingEvent;
        public event ObjectAddingEventHandler ObjectAdding
        {
            add
            {
                lock (this)
                {
                    this.ObjectAddingEvent += value;
                }
            }
            remove
            {
                lock (this)
                {
                    this.ObjectAddingEvent -= value;
                }
            }
        }

        public delegate void ObjectAddedEventHandler(object sender, Uuid uuid);
        private ObjectAddedEventHandler ObjectAddedEvent;
        public event ObjectAddedEventHandler ObjectAdded
        {
            add
            {
                lock (this)
                {
                    this.ObjectAddedEvent += value;
                }
            }
            remove
            {
                lock (this)
                {
                    this.ObjectAddedEvent -= value;
                }
            }
        }

        /// <summary>
        /// Deleting and Deleted bracket the change of an entry to Delete; removing a New entry
        /// through Delete raises neither.
        /// </summary>
        public delegate void ObjectDeletingEventHandler(object sender, Uuid uuid);
        private ObjectDeletingEventHandler ObjectDeletingEvent;
        public event ObjectDeletingEventHandler ObjectDeleting
        {
            add
            {
                lock (this)
                {
                    this.ObjectDeletingEvent += value;
                }
            }
            remove
            {
                lock (this)
                {
                    this.ObjectDeletingEvent -= value;
                }
            }
        }

        public delegate void ObjectDeletedEventHandler(object sender, Uuid uuid);
        private ObjectDeletedEventHandler ObjectDeletedEvent;
        public event ObjectDeletedEventHandler ObjectDeleted
        {
            add
            {
                lock (this)
                {
                    this.ObjectDeletedEvent += value;
                }
            }
            remove
            {
                lock (this)
                {
                    this.ObjectDeletedEvent -= value;
                }
            }
        }

        /// <summary>
        /// Editing precedes and Edited follows the switch of an entry from None to Edit.
        /// </summary>
        public delegate void ObjectEditedEventHandler(object sender, Uuid uuid);
        private ObjectEditedEventHandler ObjectEditedEvent;
        public event ObjectEditedEventHandler ObjectEdited
        {
            add
            {
                lock (this)
                {
                    this.ObjectEditedEvent += value;
                }
            }
            remove
            {
                lock (this)
                {
                    this.ObjectEditedEvent -= value;
                }
            }
        }

        public delegate void ObjectEditingEventHandler(object sender, Uuid uuid);
        private ObjectEditingEventHandler ObjectEditingEvent;
        public event ObjectEditingEventHandler ObjectEditing
        {
            add
            {
                lock (this)
                {
                    this.ObjectEditingEvent += value;
                }
            }
            remove
            {
                lock (this)
                {
                    this.ObjectEditingEvent -= value;
                }
            }
        }

        /// <summary>
        /// Fired for both kinds of revert: resetting an Edit or Delete entry to None, and dropping
        /// a New entry.
        /// </summary>
        public delegate void ObjectRevertingEventHandler(object sender, Uuid uuid);
        private ObjectRevertingEventHandler ObjectRevertingEvent;
        public event ObjectRevertingEventHandler ObjectReverting
        {
            add
            {
                lock (this)
                {
                    this.ObjectRevertingEvent += value;
                }
            }
            remove
            {
                lock (this)
                {
                    this.ObjectRevertingEvent -= value;
                }
            }
        }

        public delegate void ObjectRevertedEventHandler(object sender, Uuid uuid);
        private ObjectRevertedEventHandler ObjectRevertedEvent;
        public event ObjectRevertedEventHandler ObjectReverted
        {
            add
            {
                lock (this)
                {
                    this.ObjectRevertedEvent += value;
                }
            }
            remove
            {
                lock (this)
                {
                    this.ObjectRevertedEvent -= value;
                }
            }
        }

        /// <summary>
        /// Loading and Loaded bracket each Edit appended by Load, including those appended when a
        /// search completes.
        /// </summary>
        public delegate void ObjectLoadingEventHandler(object sender, Uuid uuid);
        private ObjectLoadingEventHandler ObjectLoadingEvent;
        public event ObjectLoadingEventHandler ObjectLoading
        {
            add
            {
                lock (this)
                {
                    this.ObjectLoadingEvent += value;
                }
            }
            remove
            {
                lock (this)
                {
                    this.ObjectLoadingEvent -= value;
                }
            }
        }

        public delegate void ObjectLoadedEventHandler(object sender, Uuid uuid);
        private ObjectLoadedEventHandler ObjectLoadedEvent;
        public event ObjectLoadedEventHandler ObjectLoaded
        {
            add
            {
                lock (this)
                {
                    this.ObjectLoadedEvent += value;
                }
            }
            remove
            {
                lock (this)
                {
                    this.ObjectLoadedEvent -= value;
                }
            }
        }

        /// <summary>
        /// Raised as the last event of every change made through SetExportType, including removals
        /// that raise nothing else.
        /// </summary>
        public delegate void ObjectAffectedEventHandler(object sender, Uuid uuid);
        private ObjectAffectedEventHandler ObjectAffectedEvent;
        public event ObjectAffectedEventHandler ObjectAffected
        {
            add
            {
                lock (this)
                {
                    this.ObjectAffectedEvent += value;
                }
            }
            remove
            {
                lock (this)
                {
                    this.ObjectAffectedEvent -= value;
                }
            }
        }

        /// <summary>
        /// Takes no sender, unlike the other events; raised once before CommitAll walks the list.
        /// </summary>
        public delegate void AllObjectsCommittingEventHandler();
        private AllObjectsCommittingEventHandler AllObjectsCommittingEvent;
        public event AllObjectsCommittingEventHandler AllObjectsCommitting
        {
            add
            {
                lock (this)
                {
                    this.AllObjectsCommittingEvent += value;
                }
            }
            remove
            {
                lock (this)
                {
                    this.AllObjectsCommittingEvent -= value;
                }
            }
        }

        /// <summary>
        /// Receives the UUIDs for which Commit returned true, in the order the list was walked.
        /// </summary>
        public delegate void AllObjectsCommittedEventHandler(object sender, System.Collections.Generic.List<Uuid> committedUuids);
        private AllObjectsCommittedEventHandler AllObjectsCommittedEvent;
        public event AllObjectsCommittedEventHandler AllObjectsCommitted
        {
            add
            {
                lock (this)
                {
                    this.AllObjectsCommittedEvent += value;
                }
            }
            remove
            {
                lock (this)
                {
                    this.AllObjectsCommittedEvent -= value;
                }
            }
        }

        /// <summary>
        /// Each Committing event fires before the work for one entry. The matching Committed event
        /// is skipped when a New or Edit entry has no loadable object, but fires after a failure
        /// that was shown in a message box.
        /// </summary>
        public delegate void ObjectAddCommittingEventHandler(object sender, Uuid uuid);
        private ObjectAddCommittingEventHandler ObjectAddCommittingEvent;
        public event ObjectAddCommittingEventHandler ObjectAddCommitting
        {
            add
            {
                lock (this)
                {
                    this.ObjectAddCommittingEvent += value;
                }
            }
            remove
            {
                lock (this)
                {
                    this.ObjectAddCommittingEvent -= value;
                }
            }
        }

        public delegate void ObjectAddCommittedEventHandler(object sender, Uuid uuid);
        private ObjectAddCommittedEventHandler ObjectAddCommittedEvent;
        public event ObjectAddCommittedEventHandler ObjectAddCommitted
        {
            add
            {
                lock (this)
                {
                    this.ObjectAddCommittedEvent += value;
                }
            }
            remove
            {
                lock (this)
                {
                    this.ObjectAddCommittedEvent -= value;
                }
            }
        }

        public delegate void ObjectEditCommittingEventHandler(object sender, Uuid uuid);
        private ObjectEditCommittingEventHandler ObjectEditCommittingEvent;
        public event ObjectEditCommittingEventHandler ObjectEditCommitting
        {
            add
            {
                lock (this)
                {
                    this.ObjectEditCommittingEvent += value;
                }
            }
            remove
            {
                lock (this)
                {
                    this.ObjectEditCommittingEvent -= value;
                }
            }
        }

        public delegate void ObjectEditCommittedEventHandler(object sender, Uuid uuid);
        private ObjectEditCommittedEventHandler ObjectEditCommittedEvent;
        public event ObjectEditCommittedEventHandler ObjectEditCommitted
        {
            add
            {
                lock (this)
                {
                    this.ObjectEditCommittedEvent += value;
                }
            }
            remove
            {
                lock (this)
                {
                    this.ObjectEditCommittedEvent -= value;
                }
            }
        }

        public delegate void ObjectDeleteCommittingEventHandler(object sender, Uuid uuid);
        private ObjectDeleteCommittingEventHandler ObjectDeleteCommittingEvent;
        public event ObjectDeleteCommittingEventHandler ObjectDeleteCommitting
        {
            add
            {
                lock (this)
                {
                    this.ObjectDeleteCommittingEvent += value;
                }
            }
            remove
            {
                lock (this)
                {
                    this.ObjectDeleteCommittingEvent -= value;
                }
            }
        }

        public delegate void ObjectDeleteCommittedEventHandler(object sender, Uuid uuid);
        private ObjectDeleteCommittedEventHandler ObjectDeleteCommittedEvent;
        public event ObjectDeleteCommittedEventHandler ObjectDeleteCommitted
        {
            add
            {
                lock (this)
                {
                    this.ObjectDeleteCommittedEvent += value;
                }
            }
            remove
            {
                lock (this)
                {
                    this.ObjectDeleteCommittedEvent -= value;
                }
            }
        }
        #endregion Events

        /// <summary>
        /// Passes the stored SearchInfo back to Search, which stores its Clone in turn and creates
        /// a new Finder.
        /// </summary>
        public void RedoSearch()
        {
            if (this._currentSearchInfo != null)
                this.Search(this._currentSearchInfo);
        }

        public void Search(SearchInfo searchInfo)
        {
            this._currentSearchInfo = searchInfo.Clone();
            _finder = Finder.Create(true);
            this._objectType = searchInfo.ObjectType;

            // Only the filter string goes to the finder, wrapped in a ResourceFilter; the object
            // type is applied when results arrive.
            this._finder.SearchFilters.Add(new ResourceFilter(this._currentSearchInfo.FilterString));
            this._finder.ProgressChanged += new Finder.ProgressChangedEventHandler(_asyncFinder_ProgressChanged);
            this._finder.FinderComplete += new Finder.FinderCompleteEventHandler(asyncFinder_FinderComplete);

            if (SearchStartedEvent != null)
                SearchStartedEvent(this);

            // Started last so the filter is in place and both handlers are attached before any
            // progress or completion can be reported.
            this._finder.FindObjectInfosAsync();
        }

        private void _asyncFinder_ProgressChanged(FinderProgressChangedEventArgs e)
        {
            if (this.SearchProgressChangedEvent != null)
                SearchProgressChangedEvent(this, e.ProgressPercentage);
        }

        /// <summary>
        /// Walks the finder's ObjectInfoList, keeping a UUID only when ObjectManager can load it
        /// and its Components contains the lower-cased name of the searched ObjectType. For
        /// example, a type whose ToString is "Abc" needs the key "abc".
        /// </summary>
        private void asyncFinder_FinderComplete(FinderCompleteEventArgs e)
        {
            Uuid uuid;
            List<Uuid> newUuids = new List<Uuid>();
            for (int i = 0; i < this._finder.ObjectInfoList.Count; i++)
            {
                uuid = this._finder.ObjectInfoList[i].Uuid;

                // Only keep objects that can be loaded and have a
                // component that matches the objecttype that the user is searching for.
                IObjectDef objectdef = ObjectManager.Instance.GetObject(uuid);
                if (objectdef == null || !objectdef.Components.ContainsKey(this._currentSearchInfo.ObjectType.ToString().ToLower()))
                    continue;

                newUuids.Add(uuid);
            }

            // Clearing before Load discards every pending New, Edit or Delete entry, so a search
            // replaces the recorded choices without committing them.
            this._exports.Clear();
            this.Load(newUuids);

            // Reports the kept count, which can be smaller than ObjectInfoList.Count.
            if (SearchCompletedEvent != null)
                SearchCompletedEvent(this, newUuids.Count, this._currentSearchInfo.FilterString);
        }

        /// <summary>
        /// Appends without clearing or checking for duplicates, so loading a UUID twice gives two
        /// entries, and Find only ever returns the first. Load does not call ResetBindings or raise
        /// ObjectAffected.
        /// </summary>
        public void Load(List<Uuid> uuids)
        {
            foreach (Uuid uuid in uuids)
            {
                if (ObjectLoadingEvent != null)
                    ObjectLoadingEvent(this, uuid);

                this._exports.Add(new Edit(uuid));

                if (ObjectLoadedEvent != null)
                    ObjectLoadedEvent(this, uuid);
            }
        }

        /// <summary>
        /// Returns the live entry rather than a copy, so callers change state by setting its
        /// properties; returns null when the UUID is absent.
        /// </summary>
        private Edit Find(Uuid uuid)
        {
            foreach (Edit check in this._exports)
            {
                if (check.Uuid == uuid)
                    return check;
            }
            return null;
        }

        /// <summary>
        /// Unlisted UUIDs are ignored without error; GetExtraInfo, GetExtraType and
        /// GetExtraInfoImage read back what is stored here.
        /// </summary>
        public void SetExtraInfo(Uuid uuid, ExtraInfoType extraInfoType, string extraInfo)
        {
            Edit export = Find(uuid);
            if (export != null)
            {
                export.ExtraInfoType = extraInfoType;
                export.ExtraInfo = extraInfo;
            }
        }

        /// <summary>
        /// Every call ends with ResetBindings(false), which makes bound controls re-read all rows
        /// even when nothing changed. Example: requesting New for a UUID already listed is ignored
        /// by Add, yet the rows are still refreshed.
        /// </summary>
        public void SetExportType(Uuid uuid, EditType exportType)
        {
            switch (exportType)
            {
                case EditType.New:
                    Add(uuid);
                    break;

                case EditType.Delete:
                    Delete(uuid);
                    break;

                case EditType.Edit:
                    Edit(uuid);
                    break;

                case EditType.Revert:
                    Revert(uuid);
                    break;
            }
            this._bindingSource.ResetBindings(false);
        }

        /// <summary>
        /// When the UUID is absent, an entry is created with Action New and Adding, Added and
        /// Affected fire in that order; otherwise the call does nothing.
        /// </summary>
        private void Add(Uuid uuid)
        {
            if (Find(uuid) == null) // prevent dupes
            {
                if (ObjectAddingEvent != null)
                    ObjectAddingEvent(this, uuid);

                Edit export = new Edit(uuid);
                export.Action = EditType.New;
                this._exports.Add(export);

                if (ObjectAddedEvent != null)
                    ObjectAddedEvent(this, uuid);

                if (ObjectAffectedEvent != null)
                    ObjectAffectedEvent(this, uuid);
            }
        }

        /// <summary>
        /// Example: a New entry is removed and only ObjectAffected fires; a None entry becomes
        /// Delete with Deleting, Deleted and Affected; an Edit entry does the same after
        /// ObjectManager.ClearCache. An entry already at Delete is left unchanged.
        /// </summary>
        private void Delete(Uuid uuid)
        {
            Edit export = Find(uuid);
            if (export != null)
            {
                switch (export.Action)
                {
                    case EditType.New:
                        // It was never added (unless somebody was doing something tricky outside the editor)
                        this._exports.Remove(export);

                        if (ObjectAffectedEvent != null)
                            ObjectAffectedEvent(this, uuid);
                        break;

                    case EditType.None:
                        if (ObjectDeletingEvent != null)
                            ObjectDeletingEvent(this, uuid);

                        export.Action = EditType.Delete;

                        if (ObjectDeletedEvent != null)
                            ObjectDeletedEvent(this, uuid);

                        if (ObjectAffectedEvent != null)
                            ObjectAffectedEvent(this, uuid);
                        break;

                    case EditType.Edit:
                        Edit checkForDelete = Find(uuid);
                        if (checkForDelete != null)
                        {
                            if (ObjectDeletingEvent != null)
                                ObjectDeletingEvent(this, uuid);

                            // Only the Edit branch clears ObjectManager's cache; a None entry goes
                            // to Delete without it.
                            ObjectManager.Instance.ClearCache(uuid);

                            checkForDelete.Action = EditType.Delete;

                            if (ObjectDeletedEvent != null)
                                ObjectDeletedEvent(this, uuid);

                            if (ObjectAffectedEvent != null)
                                ObjectAffectedEvent(this, uuid);
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Edit something on the list
        /// </summary>
        private void Edit(Uuid uuid)
        {
            // Only None moves to Edit; a New entry stays New, and a Delete entry must be reverted
            // to None before it can be edited.
            Edit export = Find(uuid);
            if (export != null)
            {
                switch (export.Action)
                {
                    case EditType.None:
                        if (ObjectEditingEvent != null)
                            ObjectEditingEvent(this, uuid);

                        export.Action = EditType.Edit;

                        if (ObjectEditedEvent != null)
                            ObjectEditedEvent(this, uuid);

                        if (ObjectAffectedEvent != null)
                            ObjectAffectedEvent(this, uuid);
                        break;
                }
            }
        }

        /// <summary>
        /// Example: an entry at Edit or Delete goes back to None after ObjectManager.ClearCache. An
        /// entry at New is removed after ObjectManager.DeleteObject is called for it, so a later
        /// Revert of that UUID finds nothing and does nothing.
        /// </summary>
        private void Revert(Uuid uuid)
        {
            Edit export = Find(uuid);
            if (export != null)
            {
                switch (export.Action)
                {
                    case EditType.Edit:
                    case EditType.Delete:
                        if (ObjectRevertingEvent != null)
                            ObjectRevertingEvent(this, uuid);

                        ObjectManager.Instance.ClearCache(uuid);
                        export.Action = EditType.None;

                        if (ObjectRevertedEvent != null)
                            ObjectRevertedEvent(this, uuid);

                        if (ObjectAffectedEvent != null)
                            ObjectAffectedEvent(this, uuid);
                        break;

                    case EditType.New:
                        if (ObjectRevertingEvent != null)
                            ObjectRevertingEvent(this, uuid);

                        ObjectManager.Instance.DeleteObject(uuid);
                        this._exports.Remove(export);

                        if (ObjectRevertedEvent != null)
                            ObjectRevertedEvent(this, uuid);

                        if (ObjectAffectedEvent != null)
                            ObjectAffectedEvent(this, uuid);
                        break;
                }
            }
        }

        /// <summary>
        /// The user has finished
        /// </summary>
        public void CommitAll()
        {
            // Raised even when no entry has an action that will be committed.
            if (this.AllObjectsCommittingEvent != null)
                AllObjectsCommittingEvent();

            List<Uuid> committedUuids = new List<Uuid>();
            // Entries are not removed or reset here, so their actions are unchanged when CommitAll
            // returns.
            foreach (Edit export in this._exports)
            {
                if (Commit(export))
                    committedUuids.Add(export.Uuid);
            }

            if (AllObjectsCommittedEvent != null)
                AllObjectsCommittedEvent(this, committedUuids);
        }

        /// <summary>
        /// The result only says which action was dispatched: New, Delete and Edit give true
        /// whatever happened inside, and any other action gives false.
        /// </summary>
        private bool Commit(Edit export)
        {
            switch (export.Action)
            {
                case EditType.New:
                    CommitNew(export);
                    return true;
                case EditType.Delete:
                    CommitDelete(export);
                    return true;
                case EditType.Edit:
                    CommitEdit(export);
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Write out a new object and create its editor file
        /// </summary>
        private void CommitNew(Edit export)
        {
            // The UUID is taken once for both events, while the object is fetched from
            // ObjectManager for the write.
            Uuid uuid;
            uuid = export.Uuid;

            if (ObjectAddCommittingEvent != null)
                ObjectAddCommittingEvent(this, uuid);

            IObjectDef objectDef = ObjectManager.Instance.GetObject(export.Uuid);
            // A missing object ends the commit with no further event, so ObjectAddCommitted does
            // not fire even though Commit returns true.
            if (objectDef == null)
                return;

            try
            {
                objectDef.Write();
                // Reached only if Write returned normally, since an exception from Write jumps
                // straight to the catch.
                ObjectManager.Instance.CreateEditorFile(export.Uuid);
            }
            catch (System.Exception e)
            {
                PopupErrorMessageBox(export.Uuid, "Error Creating Object", e);
            }

            if (ObjectAddCommittedEvent != null)
                ObjectAddCommittedEvent(this, uuid);
        }

        /// <summary>
        /// Delete an object
        /// </summary>
        private void CommitDelete(Edit export)
        {
            Uuid uuid;
            uuid = export.Uuid;

            if (ObjectDeleteCommittingEvent != null)
                ObjectDeleteCommittingEvent(this, uuid);

            // No GetObject check here: DeleteObject is called directly, and any exception is shown
            // before ObjectDeleteCommitted fires.
            try
            {
                ObjectManager.Instance.DeleteObject(export.Uuid);
            }
            catch (System.Exception e)
            {
                PopupErrorMessageBox(export.Uuid, "Error Deleting Object", e);
            }

            if (ObjectDeleteCommittedEvent != null)
                ObjectDeleteCommittedEvent(this, uuid);
        }

        /// <summary>
        /// Commit the object so that it's written out
        /// </summary>
        private void CommitEdit(Edit export)
        {
            Uuid uuid;
            uuid = export.Uuid;

            if (ObjectEditCommittingEvent != null)
                ObjectEditCommittingEvent(this, uuid);

            IObjectDef objectDef = ObjectManager.Instance.GetObject(export.Uuid);
            // As in CommitNew, no object means no ObjectEditCommitted event.
            if (objectDef == null)
                return;

            try
            {
                objectDef.Write();
            }
            catch (System.Exception e)
            {
                PopupErrorMessageBox(export.Uuid, "Error Writing Object", e);
            }

            if (ObjectEditCommittedEvent != null)
                ObjectEditCommittedEvent(this, uuid);
        }

        /// <summary>
        /// Modal box whose title joins the caption and UUID with a space; the body is the exception
        /// message, then a blank line and the inner exception's message when one exists.
        /// </summary>
        private void PopupErrorMessageBox(Uuid uuid, string caption, System.Exception e)
        {
            string message = e.Message;
            if (e.InnerException != null)
                message = message + "\n\n" + e.InnerException.Message;

            MessageBox.Show(message, caption + " " + uuid.ToString(), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
        }

        /// <summary>
        /// Unlisted UUIDs report Revert; listed ones report their stored Action, so None means the
        /// entry has no pending change.
        /// </summary>
        internal EditType GetExportType(Uuid uuid)
        {
            Edit export = Find(uuid);
            if (export == null)
                return EditType.Revert;
            else
                return export.Action;
        }

        /// <summary>
        /// An unlisted UUID yields an empty string rather than null.
        /// </summary>
        internal string GetExtraInfo(Uuid uuid)
        {
            Edit export = Find(uuid);
            if (export == null)
                return "";

            return export.ExtraInfo;
        }

        /// <summary>
        /// Unlisted UUIDs report None; listed ones report the type last set through SetExtraInfo.
        /// </summary>
        internal ExtraInfoType GetExtraType(Uuid uuid)
        {
            Edit export = Find(uuid);
            if (export == null)
                return ExtraInfoType.None;

            return export.ExtraInfoType;
        }

        /// <summary>
        /// Unlisted UUIDs fall back to the WinLogo32 resource; listed ones return the entry's
        /// ExtraInfoTypeImage.
        /// </summary>
        internal Image GetExtraInfoImage(Uuid uuid)
        {
            Edit export = Find(uuid);
            if (export == null)
                return Properties.Resources.WinLogo32;

            return export.ExtraInfoTypeImage;
        }
    }
}

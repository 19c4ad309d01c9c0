/*
 * Keeps a bindable list of Edit entries, one per object UUID, recording what the user wants done
 * with each object, and applies those choices through ObjectManager. Search sends the filter
 * string to ObjectManager.ObjectService. When OnSearchComplete fires, the handler keeps only
 * objects that load and carry a component for the searched type, then clears the list and refills
 * it through Load. SetExportType is the public entry that moves an entry between None, New, Edit
 * and Delete, raising before and after events plus ObjectAffected, then refreshing the
 * BindingSource. CommitAll walks the list and writes, creates or deletes each changed object,
 * reporting failures in a message box instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Text;
using System.Security.Cryptography;
using System.IO;
using System.Drawing;
using Home.Database;
using Home.Editors;
using Home.Dcc.Object;
using Home.Object.Search;
using Home.Object.Database;
using Home.Undo;
using Pridaren.Dom;


namespace Home.Object.Controls.ObjectListEditor
{
    public class EditManager
    {
        /// <summary>
        /// Search lifecycle callbacks: progress carries a percentage, and completion carries the
        /// number of kept results and the filter string that produced them.
        /// </summary>
        public delegate void SearchStartedEventHandler(object sender);
        public delegate void SearchProgressChangedEventHandler(object sender, int percent);
        public delegate void SearchCompletedEventHandler(object sender, int numFound, String phrase);

        /// <summary>
        /// Per-object callbacks raised by the state changes behind SetExportType; each "ing"
        /// handler runs before the Edit entry changes and each "ed" handler runs after it.
        /// </summary>
        public delegate void ObjectAddingEventHandler(object sender, Uuid uuid);
        public delegate void ObjectAddedEventHandler(object sender, Uuid uuid);
        public delegate void ObjectDeletingEventHandler(object sender, Uuid uuid);
        public delegate void ObjectDeletedEventHandler(object sender, Uuid uuid);
        public delegate void ObjectEditedEventHandler(object sender, Uuid uuid);
        public delegate void ObjectEditingEventHandler(object sender, Uuid uuid);
        public delegate void ObjectRevertingEventHandler(object sender, Uuid uuid);
        public delegate void ObjectRevertedEventHandler(object sender, Uuid uuid);

        /// <summary>
        /// Loading and Loaded bracket each entry appended by Load; ObjectAffected fires after any
        /// change made through SetExportType, including removals that raise no other event.
        /// </summary>
        public delegate void ObjectLoadingEventHandler(object sender, Uuid uuid);
        public delegate void ObjectLoadedEventHandler(object sender, Uuid uuid);
        public delegate void ObjectAffectedEventHandler(object sender, Uuid uuid);

        /// <summary>
        /// AllObjectsCommitting takes no arguments and runs once before the walk;
        /// AllObjectsCommitted receives the UUIDs whose action was New, Edit or Delete.
        /// </summary>
        public delegate void AllObjectsCommittingEventHandler();
        public delegate void AllObjectsCommittedEventHandler(object sender, List<Uuid> committedUuids);
        public delegate void ObjectAddCommittingEventHandler(object sender, Uuid uuid);
        public delegate void ObjectAddCommittedEventHandler(object sender, Uuid uuid);
        public delegate void ObjectEditCommittingEventHandler(object sender, Uuid uuid);
        public delegate void ObjectEditCommittedEventHandler(object sender, Uuid uuid);
        public delegate void ObjectDeleteCommittingEventHandler(object sender, Uuid uuid);
        public delegate void ObjectDeleteCommittedEventHandler(object sender, Uuid uuid);


        public event SearchStartedEventHandler SearchStarted;
        public event SearchProgressChangedEventHandler SearchProgressChanged;
        public event SearchCompletedEventHandler SearchCompleted;

        public event ObjectAddingEventHandler ObjectAdding;
        public event ObjectAddedEventHandler ObjectAdded;
        public event ObjectDeletingEventHandler ObjectDeleting;
        public event ObjectDeletedEventHandler ObjectDeleted;
        public event ObjectEditedEventHandler ObjectEdited;
        public event ObjectEditingEventHandler ObjectEditing;
        public event ObjectRevertingEventHandler ObjectReverting;
        public event ObjectRevertedEventHandler ObjectReverted;

        public event ObjectLoadingEventHandler ObjectLoading;
        public event ObjectLoadedEventHandler ObjectLoaded;
        public event ObjectAffectedEventHandler ObjectAffected;

        public event AllObjectsCommittingEventHandler AllObjectsCommitting;
        public event AllObjectsCommittedEventHandler AllObjectsCommitted;
        public event ObjectAddCommittingEventHandler ObjectAddCommitting;
        public event ObjectAddCommittedEventHandler ObjectAddCommitted;
        public event ObjectEditCommittingEventHandler ObjectEditCommitting;
        public event ObjectEditCommittedEventHandler ObjectEditCommitted;
        public event ObjectDeleteCommittingEventHandler ObjectDeleteCommitting;
        public event ObjectDeleteCommittedEventHandler ObjectDeleteCommitted;

        private ObjectType _objectType;
        /// <summary>
        /// Add skips UUIDs already present, but Load appends without checking, so uniqueness holds
        /// only for entries that arrive through Add.
        /// </summary>
        private SortedBindingList<Edit> _exports = new SortedBindingList<Edit>();
        private BindingSource _bindingSource = new BindingSource();
        /// <summary>
        /// Last search requested; RedoSearch replays it, and the completion handler reads its
        /// ObjectType and FilterString.
        /// </summary>
        private SearchInfo _currentSearchInfo = new SearchInfo();

        public EditManager()
        {
            try
            {
                // Both steps share one try block, so if this assignment throws, the persister
                // registration is skipped as well.
                _bindingSource.DataSource = _exports;

                DomPersister.RegisterPersister(new DomXmlPersister("oxml"));
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Overwrites the file (append is false) with one line per entry, the UUID and Name
        /// separated by a tab; an empty list leaves an empty file.
        /// </summary>
        public void WriteOut(String file)
        {
            StreamWriter sw = new StreamWriter(file, false);
            StringBuilder sb = new StringBuilder();

            foreach (Edit export in _exports)
            {
                sb.AppendLine(export.Uuid.ToString() + "\t" + export.Name);
            }

            sw.Write(sb.ToString());

            sw.Close();
        }

        public ObjectType ObjectType
        {
            get { return _objectType; }
            set { _objectType = value; }
        }

        public BindingSource BindingSource
        {
            get { return _bindingSource; } 
            set { _bindingSource = value; }
        }

        /// <summary>
        /// Convert the collection of exports to a list of uuids (the non-edit-specific data 
        /// that the collection contains)
        /// </summary>
        /// <returns></returns>
        public List<Uuid> GetUuids()
        {
            List<Uuid> result = new List<Uuid>();

            foreach (Edit export in _exports)
            {
                result.Add(export.Uuid);
            }

            return result;
        }

        internal EditType GetExportType(Uuid uuid)
        {
            Edit export = Find(uuid);

            if (export == null)
            {
                return EditType.Revert;  //anything not in the editmanager, returns the un-editted image
            }

            return export.Action;
        }

        /// <summary>
        /// Unlisted UUIDs yield an empty string rather than null.
        /// </summary>
        internal String GetExtraInfo(Uuid uuid)
        {
            Edit export = Find(uuid);

            if (export == null)
            {
                return "";
            }

            return export.ExtraInfo;
        }

        /// <summary>
        /// Unlisted UUIDs report None; listed ones report whatever SetExtraInfo last stored.
        /// </summary>
        internal ExtraInfoType GetExtraType(Uuid uuid)
        {
            Edit export = Find(uuid);

            if (export == null)
            {
                return ExtraInfoType.None;
            }

            return export.ExtraInfoType;
        }


        internal Image GetExtraInfoImage(Uuid uuid)
        {
            Edit export = Find(uuid);

            if (export == null)
            {
                return Properties.Resources.WinLogo32;
            }

            return export.ExtraInfoTypeImage;
        }

        /// <summary>
        /// Get the counts of each type of edit (new, edit, delete)
        /// </summary>
        /// <returns></returns>
        public Dictionary<EditType, int> GetSummary()
        {
            // Only actions that occur get a key; absent actions are missing rather than zero.
            // Example: entries None, Edit, None give {None: 2, Edit: 1}, and an empty list gives
            // an empty dictionary.
            Dictionary<EditType, int> result = new Dictionary<EditType, int>();

            foreach (Edit export in _exports)
            {

                if (result.ContainsKey(export.Action))
                {
                    result[export.Action] = result[export.Action] + 1;
                }
                else
                {
                    result.Add(export.Action, 1);
                }
            }
            return result;
        }

        //re-do the last search
        public void RedoSearch()
        {
            // _currentSearchInfo starts as a new SearchInfo, so calling this before any Search
            // replays that default search instead of doing nothing.
            if (_currentSearchInfo == null)
            {
                return;
            }

            Search(_currentSearchInfo);
        }

        public void Search(SearchInfo searchInfo)
        {
            _currentSearchInfo = searchInfo.Clone();

            _objectType = searchInfo.ObjectType;

            if (SearchStarted != null) SearchStarted(this);

            // Removing the handler before adding it keeps exactly one subscription when Search
            // runs repeatedly, so each completion runs the handler once.
            ObjectManager.ObjectService.OnSearchComplete -= ObjectService_OnSearchComplete;
            ObjectManager.ObjectService.OnSearchComplete += ObjectService_OnSearchComplete;

            ObjectManager.ObjectService.PerformSearch(_currentSearchInfo.FilterString);
        }

        /// <summary>
        /// A UUID is kept only if ObjectManager returns an object for it and that object's
        /// Components contains the searched type's name in lower case; a type printing as "Abc"
        /// needs the key "abc". The list is then cleared and rebuilt through Load, discarding any
        /// recorded actions. SearchCompleted reports the kept count, not data.Count.
        /// </summary>
        void ObjectService_OnSearchComplete(List<ObjectInfo> data)
        {
            List<Uuid> results = new List<Uuid>();

            foreach (ObjectInfo objectInfo in data)
            {
                IObjectDef objectRef = ObjectManager.Instance.GetObject(objectInfo.Uuid);

                if (objectRef != null)
                {
                    if (objectRef.Components.ContainsKey(_currentSearchInfo.ObjectType.ToString().ToLower()))
                    {
                        results.Add(objectInfo.Uuid);
                    }
                }
            }

            _exports.Clear();

            Load(results);

            if (SearchCompleted != null) SearchCompleted(this, results.Count, _currentSearchInfo.FilterString);
        }

        void _asyncFinder_ProgressChanged(FinderProgressChangedEventArgs e)
        {
            if (SearchProgressChanged != null) SearchProgressChanged(this, e.ProgressPercentage);
        }

        void asyncFinder_FinderComplete(FinderCompleteEventArgs e)
        {
            List<Uuid> results = new List<Uuid>();

            _exports.Clear();

            Load(results);

            if (SearchCompleted != null) SearchCompleted(this, results.Count, _currentSearchInfo.FilterString);
        }

        /// <summary>
        /// Appends a fresh Edit per UUID, bracketed by ObjectLoading and ObjectLoaded. It does not
        /// clear the list, check for duplicates, raise ObjectAffected or call ResetBindings.
        /// </summary>
        public void Load(List<Uuid> uuids)
        {
            foreach (Uuid uuid in uuids)
            {
                // Trigger loading event
                if (ObjectLoading != null) ObjectLoading(this, uuid);

                // Add the new export
                _exports.Add(new Edit(uuid));

                // Trigger loaded event
                if (ObjectLoaded != null) ObjectLoaded(this, uuid);
            }
        }

        public void SetExtraInfo(Uuid uuid, ExtraInfoType extraInfoType, String extraInfo)
        {
            Edit export = Find(uuid);

            if (export != null)
            {
                export.ExtraInfoType = extraInfoType;
                export.ExtraInfo = extraInfo;     
            }
        }

        /// <summary>
        /// Maps a requested action onto the entry. Any other value, such as None, changes nothing
        /// but still resets the bindings. Example: an entry at None goes through Edit to Edit,
        /// Delete then moves it to Delete with its cache cleared, and Revert brings it back to
        /// None.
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

            // Passing false tells bound controls that item values changed but the list's schema
            // did not, so they re-read every row.
            _bindingSource.ResetBindings(false);
        }

        /// <summary>
        /// Linear scan returning the first entry whose Uuid compares equal with ==, or null; each
        /// lookup costs time proportional to the list length.
        /// </summary>
        private Edit Find(Uuid uuid)
        {
            foreach (Edit export in _exports)
            {
                if (export.Uuid == uuid)
                {
                    return export;
                }
            }

            return null;
        }

        /// <summary>
        /// An already listed UUID causes no change and no event; a new entry is only marked New,
        /// and nothing is written until CommitNew runs.
        /// </summary>
        private void Add(Uuid uuid)
        {
            if (Find(uuid) != null)
            {
                return;
            }

            if (ObjectAdding != null) ObjectAdding(this, uuid);

            // Create a new edit object to track the export
            Edit export = new Edit(uuid);

            export.Action = EditType.New;

            // Add the new export
            _exports.Add(export);

            if (ObjectAdded != null) ObjectAdded(this, uuid);
            if (ObjectAffected != null) ObjectAffected(this, uuid);
        }

        /// <summary>
        /// Transitions: a New entry is dropped with only ObjectAffected raised; None and Edit
        /// entries become Delete, and the Edit case also clears ObjectManager's cache for the UUID.
        /// Entries already at Delete, and unlisted UUIDs, are left alone.
        /// </summary>
        private void Delete(Uuid uuid)
        {
            Edit export = Find(uuid);

            if (export == null)
            {
                return;
            }

            switch (export.Action)
            {
                //If it was a new export, remove it from export collection
                case EditType.New:
                    _exports.Remove(export);
                    if (ObjectAffected != null) ObjectAffected(this, uuid);
                    break;
                //Else make it an edit export and mark it for deletion
                case EditType.None:
                    {
                        if (ObjectDeleting != null) ObjectDeleting(this, uuid);

                        export.Action = EditType.Delete;

                        if (ObjectDeleted != null) ObjectDeleted(this, uuid);
                        if (ObjectAffected != null) ObjectAffected(this, uuid);
                        break;
                    }
                //set an object edit to be deleted
                case EditType.Edit:
                    export = Find(uuid);
                    if (export != null)
                    {
                        if (ObjectDeleting != null) ObjectDeleting(this, uuid);

                        ObjectManager.Instance.ClearCache(uuid);
                        export.Action = EditType.Delete;

                        if (ObjectDeleted != null) ObjectDeleted(this, uuid);
                        if (ObjectAffected != null) ObjectAffected(this, uuid);
                    }
                    break;
            }
        }

        /// <summary>
        /// Only an entry at None becomes Edit; New, Edit and Delete entries stay unchanged and
        /// raise no events.
        /// </summary>
        private void Edit(Uuid uuid)
        {
            Edit export = Find(uuid);

            if (export == null)
            {
                return;
            }

            switch (export.Action)
            {
                //If it is an object, mark it to be edited
                case EditType.None:
                    if (ObjectEditing != null) ObjectEditing(this, uuid);
                    export.Action = EditType.Edit;
                    if (ObjectEdited != null) ObjectEdited(this, uuid);
                    if (ObjectAffected != null) ObjectAffected(this, uuid);
                    break;
            }
        }

        /// <summary>
        /// Edit and Delete entries return to None after ObjectManager's cache for the UUID is
        /// cleared. A New entry is removed from the list after ObjectManager.DeleteObject is called
        /// for it. None entries and unlisted UUIDs are ignored.
        /// </summary>
        private void Revert(Uuid uuid)
        {
            Edit export = Find(uuid);

            if (export == null)
            {
                return;
            }

            switch(export.Action)
            {
                //If the export is an edit, revert it
                case EditType.Edit:
                case EditType.Delete:
                {
                    if (ObjectReverting != null) ObjectReverting(this, uuid);

                    ObjectManager.Instance.ClearCache(uuid);

                    export.Action = EditType.None;

                    if (ObjectReverted != null) ObjectReverted(this, uuid);
                    if (ObjectAffected != null) ObjectAffected(this, uuid);
                    break;
                }
                case EditType.New:
                {
                    if (ObjectReverting != null) ObjectReverting(this, uuid);

                    ObjectManager.Instance.DeleteObject(uuid);

                    _exports.Remove(export);

                    if (ObjectReverted != null) ObjectReverted(this, uuid);
                    if (ObjectAffected != null) ObjectAffected(this, uuid);
                    break;
                }
            }
        }

        /// <summary>
        /// Commits entries in the order _exports enumerates them; their actions are left unchanged
        /// afterwards. Example: entries A (Edit), B (None), C (New) give committedUuids [A, C].
        /// </summary>
        public void CommitAll()
        {
            if (AllObjectsCommitting != null) AllObjectsCommitting();

            List<Uuid> committedUuids = new List<Uuid>();

            // Now commit all the edits
            foreach (Edit export in _exports)
            {
                if (Commit(export))
                {
                    committedUuids.Add(export.Uuid);
                }
            }

            if (AllObjectsCommitted != null) AllObjectsCommitted(this, committedUuids);
        }

        /// <summary>
        /// Returns true for New, Delete and Edit once the matching method has run, even if it met a
        /// missing object or an exception; any other action returns false.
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
        /// A null object ends the method before ObjectAddCommitted fires. An exception is shown and
        /// ObjectAddCommitted still fires, and a throw from Write skips CreateEditorFile.
        /// </summary>
        private void CommitNew(Edit export)
        {
            if (ObjectAddCommitting != null) ObjectAddCommitting(this, export.Uuid);

            IObjectDef dccObjectDef = ObjectManager.Instance.GetObject(export.Uuid);

            if (dccObjectDef == null)
            {
                return;
            }

            try
            {
                dccObjectDef.Write();
                ObjectManager.Instance.CreateEditorFile(export.Uuid);
            }
            catch (Exception e)
            {
                PopupErrorMessageBox(export.Uuid, "Error Creating Object", e);                
            }

            if (ObjectAddCommitted != null) ObjectAddCommitted(this, export.Uuid);
        }

        /// <summary>
        /// DeleteObject is called without loading the object first; a failure is shown and the
        /// committed event still fires.
        /// </summary>
        private void CommitDelete(Edit export)
        {
            if (ObjectDeleteCommitting != null) ObjectDeleteCommitting(this, export.Uuid);

            try
            {
                ObjectManager.Instance.DeleteObject(export.Uuid);
            }
            catch (Exception e)
            {
                PopupErrorMessageBox(export.Uuid, "Error Deleting Object", e);      
            }

            if (ObjectDeleteCommitted != null) ObjectDeleteCommitted(this, export.Uuid);
        }

        /// <summary>
        /// Same flow as CommitNew without the editor file: a null object ends before
        /// ObjectEditCommitted, while a write error is shown and the event still fires.
        /// </summary>
        private void CommitEdit(Edit export)
        {
            if (ObjectEditCommitting != null) ObjectEditCommitting(this, export.Uuid);

            IObjectDef dccObjectDef = ObjectManager.Instance.GetObject(export.Uuid);

            if (dccObjectDef == null)
            {
                return;
            }

            try
            {
                dccObjectDef.Write();
            }
            catch (Exception e)
            {
                PopupErrorMessageBox(export.Uuid, "Error Writing Object", e);      
            }

            if (ObjectEditCommitted != null) ObjectEditCommitted(this, export.Uuid);
        }

        /// <summary>
        /// Shows a modal OK box with a warning icon. The text is the exception message, plus a
        /// blank line and the inner message when there is one. The title is the caption, a space,
        /// then the UUID.
        /// </summary>
        private void PopupErrorMessageBox(Uuid uuid, String caption, Exception e)
        {
            String message = e.Message;

            if (e.InnerException != null)
            {
                message = message + "\n\n" + e.InnerException.Message;
            }

            MessageBox.Show(message, caption + " " + uuid.ToString(), MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }
    }
}

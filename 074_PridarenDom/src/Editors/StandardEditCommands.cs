/*
 * Implements cut, copy, paste, delete, undo and redo for a DomEditor, keeping cloned DomObjects in
 * a static in-process clipboard and, when EnableGlobalClipboard is set, also writing them as text
 * to the Windows Forms clipboard. DoCommand sends each command tag to HasSelection or CanPaste to
 * decide whether it is enabled, and calls Copy, Delete or Paste only when doing is true; Cut is
 * Copy followed by Delete. A global copy writes a time-stamp line, then a record for each selected
 * root and for each object its DomUri attributes resolve to, each stored as the path from a
 * root-element ancestor down to it. Reading parses that text into static maps, which are rebuilt
 * only when the time-stamp line changes, and CanPaste and Paste both rely on them. All clipboard
 * state is static, so every instance shares it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Text;

using Pridaren.Collections;
using Pridaren.Editors.Models;

using Pridaren.Editors.Plugins;
using Pridaren.Editors.Services;
using System.Windows.Forms;
using System.Runtime.CompilerServices;

using Pridaren.Editors.Selection;

namespace Pridaren.Dom.Editors
{
    /// <summary>
    /// Standard cut, copy, and paste support
    /// </summary>
    public class StandardEditCommands : EditorCommandPlugin
	{
        #region Public Interface

        /// <summary>
        /// Gets the clipboard, which holds a deep clone of the last copy operation</summary>
        public IList<DomObject> Clipboard
        {
            // Returns the static list, so every instance sees the same clipboard; Copy replaces
            // the list instead of editing it.
            get { return s_clipboard; }
        }

        /// <summary>
        /// Event that is raised when the user copies from the editor</summary>
        public static event EventHandler<ClipboardEventArgs> Copying;
        /// <summary>
        /// Event that is raised when the user pastes to the editor</summary>
        public static event EventHandler<ClipboardEventArgs> Pasting;
        /// <summary>
        /// Event that is raised when a deletion begins</summary>
        public static event EventHandler<ClipboardEventArgs> Deleting;

        /// <summary>
        /// Gets whether there's a selection of a type that can be copied or cut</summary>
        public bool HasSelection(DomEditor editor)
        {
            // Any non-empty logical selection makes this true.
            CheckEditor(editor);

            return editor.LogicalSelection.Count > 0;
        }

        /// <summary>
        /// Gets whether decorated DomEditor's data is viable for pasting</summary>
        /// <param name="editor">Editor to paste from</param>
        /// <returns>True iff decorated DomEditor's data is viable for pasting</returns>
        public bool CanPaste(DomEditor editor)
        {
            CheckEditor(editor);

            // The global clipboard is tried first, and GlobalClipboardCanPaste reparses the
            // Windows clipboard as a side effect; if that fails, the local clipboard is checked
            // instead.
            if (EnableGlobalClipboard && GlobalClipboardCanPaste(editor))
            {
                return true;
            }

            // An empty local clipboard is never offered to the editor, so CanInsert is not asked
            // about an empty list.
            if (s_clipboard.Count == 0) { return false; }

            return editor.CanInsert(s_clipboard);
        }

        /// <summary>
        /// Performs a logical copy operation on the editor</summary>
        public void Copy(DomEditor editor)
        {
            CheckEditor(editor);

            // The roots chosen by GetRootDomObjects from the selection paths feed the global
            // clipboard, the editor copy and the Copying event alike.
            IList<DomObject> originals = DomObject.GetRootDomObjects(editor.LogicalSelection);

            if (EnableGlobalClipboard)
            {
                // The originals, not the clones, are serialized, because serialization walks their
                // parent chain and reads their collection URI.
                GlobalClipboardCopy(originals);
            }

            // The clones are stored only after the Copying event, so handlers see both originals
            // and clones while the clipboard still holds the previous copy.
            IList<DomObject> clones = editor.Copy(originals);

            ClipboardEventArgs e = new ClipboardEventArgs(editor, originals, clones);
            OnCopying(e);

            // Assigning swaps in a new list, so a list obtained earlier through Clipboard keeps
            // its old content.
            s_clipboard = clones;
        }

        /// <summary>
        /// Performs a logical delete operation on the editor</summary>
        /// <param name="editor">DomEditor to delete from</param>
        public void Delete(DomEditor editor)
        {
            CheckEditor(editor);

            // The paths are copied into a list because they are enumerated once per selection
            // below, and an override may return a lazy sequence.
            List<Path<DomObject>> paths = new List<Path<DomObject>>(GetPathsToDelete(editor));
            IList<DomObject> deleteRoots = DomObject.GetRootDomObjects(paths);

            ClipboardEventArgs e = new ClipboardEventArgs(editor, deleteRoots, null);
            // Raised before any selection or DOM change, so handlers can still see the objects in
            // place.
            OnDeleting(e);

            // remove paths from all selections to get rid of stale paths
            List<Multiselection<Path<DomObject>>> selections = new List<Multiselection<Path<DomObject>>>();
            // Matching selections are collected first and cleared in a second loop, so no
            // selection is modified while AllSelections is being enumerated.
            foreach (Multiselection<Path<DomObject>> selection in editor.Context.AllSelections)
            {
                foreach (Path<DomObject> path in paths)
                {
                    if (selection.Contains(path))
                    {
                        selections.Add(selection);
                    }
                }
            }

            foreach (Multiselection<Path<DomObject>> selection in selections)
            {
                // The whole selection is cleared, not just the deleted paths, so other items
                // selected in it are deselected as well.
                selection.Clear();
            }

            foreach (DomObject obj in deleteRoots)
            {
                // Only the root objects are detached, which takes their descendants with them; an
                // object with no parent stays where it is.
                if (obj.Parent != null)
                {
                    obj.Parent.RemoveChild(obj);
                }
            }
        }
        #endregion

        #region Region-to-be-overriden

        /// <summary>
        /// Gets the paths to remove. Override this virtual method to do multiple deletes
        /// or to change the set of deleted objects.
        /// If multiple deletes are done, OnDeleting should be called for each,
        /// and it should be called before modifying the DOM.</summary>
        /// <returns>Derived class should return an enumeration that has Copy Paths to delete</returns>
        protected virtual IEnumerable<Path<DomObject>> GetPathsToDelete(DomEditor editor)
        {
            // By default this returns the same logical selection that Copy reads, so Cut removes
            // exactly what it copied.
            return editor.LogicalSelection;
        }
        /// <summary>
        /// Perform a paste operation</summary>
        public void Paste(DomEditor editor)
        {
            CheckEditor(editor);

            IList<DomObject> domObjectsForPasting;
            // Decided once, so the choice of paste source and the later referenced-object pass
            // always agree.
            bool useGlobalClipboard = EnableGlobalClipboard && GlobalClipboardCanPaste(editor);
            if (useGlobalClipboard)
            {
                // Each entry is a node from the parsed clipboard data: for each copied object, the
                // deepest node on its stored path that the editor accepts on its own.
                domObjectsForPasting = GetDomObjectsToPaste(editor);
            }
            else
            {
                domObjectsForPasting = s_clipboard;
            }
            // Cloning again leaves the stored objects untouched, so the same clipboard contents
            // can be pasted any number of times.
            IList<DomObject> clonesForPasting = DomObject.Clone(domObjectsForPasting);

            ClipboardEventArgs e = new ClipboardEventArgs(editor, domObjectsForPasting, clonesForPasting);
            // Raised before Insert, so handlers see the clones before they enter the DOM.
            OnPasting(e);

            editor.Insert(clonesForPasting);

            if (useGlobalClipboard 
              && domObjectsForPasting.Count > 0)
            {
                // Referenced objects go into the collection of the first pasted clone, which is
                // read only after Insert has placed the clones.
                PasteReferencedObjects(editor, clonesForPasting[0].Collection);
            }

            // get paths for objects that are stored in the clones
            Path<DomObject>[] paths = new Path<DomObject>[e.Clones.Count];
            // The paths are taken after insertion, so they describe where each clone now sits in
            // the DOM.
            for (int i = 0; i < paths.Length; i++)
            {
                paths[i] = new Path<DomObject>(clonesForPasting[i].GetPath());
            }

            // Only the first selection returned by AllSelections is replaced by the pasted paths;
            // the loop is simply a way to take the first element of the enumeration.
            foreach (Multiselection<Path<DomObject>> selection in editor.Context.AllSelections)
            {
                selection.SetRange(paths);
                break; // first selection is the main selection for most selections    
            }
        }

        #endregion

        #region Deriving classes that override notifications

        /// <summary>
        /// Called from Copy method. Override to customize behavior.
        /// Raises Copying event if ClipboardEventArgs is not null.</summary>
        /// <param name="e">Event parameter whose Originals and Clones properties describe
        /// the copied DomObjects</param>
        protected virtual void OnCopying(ClipboardEventArgs e)
        {
            // The event is static, so a handler subscribed once receives notifications from every
            // instance, and the sender tells them apart.
            if (Copying != null)
                Copying(this, e);
        }

        /// <summary>
        /// Called from Paste method. Override to customize behavior.
        /// Raises Pasting event if ClipboardEventArgs is not null.</summary>
        /// <param name="e">Event parameter whose Originals and Clones properties describe
        /// the pasted DomObjects</param>
        protected virtual void OnPasting(ClipboardEventArgs e)
        {
            if (Pasting != null)
                Pasting(this, e);
        }

        /// <summary>
        /// Called from Delete method. Override to customize behavior.
        /// Raises Deleting event if ClipboardEventArgs is not null.</summary>
        /// <param name="e">Event parameter whose Originals property describe
        /// the deleted DomObjects</param>
        protected virtual void OnDeleting(ClipboardEventArgs e)
        {
            if (Deleting != null)
                Deleting(this, e);
        }

        #endregion

        #region Deriving Plugin's Overrides

        /// <summary>
        /// Initialized the plugin instance</summary>
        /// <param name="plugins">Plugins</param>
        /// <returns>True iff successful</returns>
        protected override bool Init(PluginDictionary plugins)
        {
            // Commands are registered only after the base initialization succeeds; a failure
            // leaves nothing registered.
            if (!base.Init(plugins))
                return false;

            // register commands handled by this client 
            CommandServices.RegisterCommand(CommandService, StandardCommand.EditUndo, CommandVisibility.Menu | CommandVisibility.Toolbar, this);
            CommandServices.RegisterCommand(CommandService, StandardCommand.EditRedo, CommandVisibility.Menu | CommandVisibility.Toolbar, this);

            // Each edit command appears in both the menu and the toolbar and is dispatched back to
            // this plugin.
            CommandServices.RegisterCommand(CommandService, StandardCommand.EditCut, CommandVisibility.Menu | CommandVisibility.Toolbar, this);
            CommandServices.RegisterCommand(CommandService, StandardCommand.EditCopy, CommandVisibility.Menu | CommandVisibility.Toolbar, this);
            CommandServices.RegisterCommand(CommandService, StandardCommand.EditPaste, CommandVisibility.Menu | CommandVisibility.Toolbar, this);
            CommandServices.RegisterCommand(CommandService, StandardCommand.EditDelete, CommandVisibility.Menu | CommandVisibility.Toolbar, this);

            RegisterSettings(plugins);

            return true;
        }

        /// <summary>
        /// Retrieve a list of commands to be shown in the popup menu</summary>
        /// <param name="target">Object for which the menu is being built</param>
        /// <param name="clicked">Object at the location where the menu is triggered</param>
        public override IEnumerable<object> GetPopupCommandTags(object target, object clicked)
        {
            // Only DomEditor targets get Cut, Copy, Paste and Delete in the popup, with Undo and
            // Redo left out; any other target gets the shared empty list.
            DomEditor editor = target as DomEditor;
            if (editor != null)
            {
                return new object[] {
							StandardCommand.EditCut,
							StandardCommand.EditCopy,
							StandardCommand.EditPaste,
							StandardCommand.EditDelete
					};
            }

            return CommandPlugin.EmptyCommandList;
        }

        /// <summary>
        /// Perform Command on given DomEditor, and return true if changed in any way.
        /// To be overriden by derived classes.</summary>
        /// <param name="commandTag">Command</param>
        /// <param name="editor">DomEditor</param>
        /// <returns>Return true iff editor has changed in any way</returns>
        protected override bool DoCommand(object commandTag, DomEditor editor, bool doing)
        {
            // canDo serves both as the enabled state and as the return value; when doing is false
            // the command is only queried, and an unlisted tag stays false.
            bool canDo = false;
            DomEditorContext context = editor.Context;
            ISelectionContext sc = context.Selection;

            // The cast requires commandTag to be a StandardCommand; any other boxed type throws
            // InvalidCastException.
            switch ((StandardCommand)commandTag)
            {
            case StandardCommand.EditUndo:
                // Undo and Redo only report whether they are available here; the queue itself is
                // run in DoAfterCommand.
                canDo = context != null && context.CommandQueue.CanUndo;
                break;

            case StandardCommand.EditRedo:
                canDo = context != null && context.CommandQueue.CanRedo;
                break;

            case StandardCommand.EditCut:
                canDo = HasSelection(editor);
                if (canDo && doing)
                {
                    // Copy must run first, because Delete clears the selections, and a Copy after
                    // it would find nothing selected.
                    Copy(editor);
                    Delete(editor);
                }
                break;

            case StandardCommand.EditDelete:
                canDo = HasSelection(editor);
                if (canDo && doing)
                {
                    Delete(editor);
                }
                break;

            case StandardCommand.EditCopy:
                canDo = HasSelection(editor);
                if (canDo && doing)
                {
                    Copy(editor);
                }
                break;

            case StandardCommand.EditPaste:
                canDo = CanPaste(editor);
                if (canDo && doing)
                {
                    Paste(editor);
                }
                break;
            }

            return canDo;
        }

        /// <summary>
        /// Perform command after Command is done. To be overriden by derived classes.</summary>
        /// <param name="commandTag">Command</param>
        protected override void DoAfterCommand(object commandTag, DomEditor editor)
        {
            DomEditorContext context = editor.Context;
            // Only Undo and Redo do work after the command; every other tag falls through and does
            // nothing.
            switch ((StandardCommand)commandTag)
            {
            case StandardCommand.EditUndo:
                context.CommandQueue.Undo();
                break;

            case StandardCommand.EditRedo:
                context.CommandQueue.Redo();
                break;
            }
        }

        /// <summary>
        /// Update command specified by commandTag from editor</summary>
        /// <param name="commandTag">Command</param>
        /// <param name="state">Picked up state</param>
        protected override void UpdateCommand(object commandTag, CommandState state, DomEditor editor)
        {
            // The tag is an object, so Equals compares the boxed enum values; only Undo and Redo
            // menu text depends on the command queue.
            if (commandTag.Equals(StandardCommand.EditUndo) ||
                commandTag.Equals(StandardCommand.EditRedo))
            {
                state.Text = GetCommandName(commandTag, editor);
            }
        }
        
        /// <summary>
        /// Command menu text</summary>
        /// <param name="commandTag">Command</param>
        /// <returns>Text to be displayed for the command in the menu</returns>
        protected override string GetCommandName(object commandTag, DomEditor editor)
        {
            // An unlisted tag returns the empty string.
            string name = String.Empty;

            DomEditorContext context = editor.Context;

            switch ((StandardCommand)commandTag)
            {
            case StandardCommand.EditUndo:
                name = Localization.Undo;
                if (context != null && context.CommandQueue.CanUndo)
                {
                    // If Localization.Undo is "Undo" and UndoName is "Move", the menu text becomes
                    // "Undo Move".
                    name = name + " " + context.CommandQueue.UndoName;
                }
                break;

            case StandardCommand.EditRedo:
                name = Localization.Redo;
                if (context != null && context.CommandQueue.CanRedo)
                {
                    name = name + " " + context.CommandQueue.RedoName;
                }
                break;

            case StandardCommand.EditCut:
                name = Localization.CutSelection;
                break;

            case StandardCommand.EditCopy:
                name = Localization.CopySelection;
                break;

            case StandardCommand.EditPaste:
                name = Localization.PasteClipboard;
                break;

            case StandardCommand.EditDelete:
                name = Localization.DeleteSelection;
                break;
            }  

            return name;
        }
        #endregion


        /// <summary>
        /// Clipboard format name used both to store and to look up the serialized stream; the
        /// writer and the reader must use this same constant.
        /// </summary>
        const String atfClipboardFormat = "Quaratro.ATF.InternalFormat";
        /// <summary>
        /// Markers that bracket each copied object's record; the pair for referenced objects
        /// follows the records of the copied objects in the stream.
        /// </summary>
        const String markDomObjectStart = "<Pridaren.ATF.DomObect.Start>";
        const String markDomObjectEnd   = "<Pridaren.ATF.DomObect.End>";
        const String markDomRefObjectStart = "<Pridaren.ATF.Referenced-DomObect.Start>";
        const String markDomRefObjectEnd   = "<Pridaren.ATF.Referenced-DomObect.End>";
        /// <summary>
        /// For each parsed object, the number of nodes on its stored path from the root-element
        /// ancestor down to the copied object; GetObjectUpPath uses it to walk back down.
        /// </summary>
        static Dictionary<DomObject, int> s_objectLevelMap = new Dictionary<DomObject, int>();
        /// <summary>
        /// Keys are the parsed copied objects, and each value lists the referenced records that
        /// immediately follow that object's end marker.
        /// </summary>
        static Dictionary<DomObject, List<DomObject>> s_referencesMap = new Dictionary<DomObject, List<DomObject>>();
        /// <summary>
        /// First line of the last clipboard stream that was parsed, compared on each read to skip
        /// reparsing; it starts out empty.
        /// </summary>
        static String s_timeStamp = String.Empty;
        private bool GlobalClipboardCanPaste(DomEditor editor)
        {
            // If the clipboard holds no data in this format, the maps keep whatever the previous
            // parse left in them.
            DeserializeFromGlobalClipboard();

            if (s_referencesMap.Count == 0)
            {
                return false;
            }

            // Every parsed copied object needs at least one node on its path that the editor
            // accepts; a single failure rejects the whole paste.
            foreach (DomObject objInMap in s_referencesMap.Keys)
            {
                if (GlobalClipboardCanInsert(editor, objInMap) == null)
                {
                    return false;
                }
            }

            return true;
        }

        private DomObject CloneDomObjectPath(DomObject original, List<DomObject> path)
        {
            // Copies the attributes and value, but recurses only into children on the path, plus
            // the direct children of the last node. For path [A,B,C], A keeps only B, B keeps only
            // C, and C keeps its direct children.
            DomObject clone = new DomObject(original.MetaElement, original.Type);

            foreach (DomMetaAttribute attr in original.Type.Attributes)
            {

                Object value = original.GetAttribute(attr);

                // Only unresolved relative URIs are resolved, and resolving changes the original's
                // DomUri object, not only the clone.
                if (attr.Type.Type == typeof(DomUri))// We need to resolve this reference before deserialize
                {
                    DomUri uri = (DomUri)value;
                    if (uri != null && !uri.Resolved &&
                        !uri.InternalUri.IsAbsoluteUri)
                        uri.Resolve();
                }

                // Null attributes are skipped, so the clone keeps its type's default for them.
                if (value != null)
                    clone.SetAttribute(attr, attr.Type.Clone(value));
            }

            if (original.Type.ValueType != null)
                clone.Value = original.Type.ValueType.Clone(original.Value);

            foreach (DomObject child in original.Children)
            {
                if (original == path[path.Count - 1] || path.Contains(child))
                {
                    DomObject clonedChild = CloneDomObjectPath(child, path);
                    clone.AddChild(child.MetaElement, clonedChild);
                }
            }

            return clone;
        }

        private IList<DomObject> GetObjectsReferenced(IList<DomObject> originals)
        {       
            // The set starts with the originals, so an object referenced by several originals is
            // listed once, and an original referenced by another original is not listed at all.
            Set<DomObject> addedObjects = new Set<DomObject>();
            foreach (DomObject obj in originals)
            {
                addedObjects.Add(obj);
            }

            List<DomObject> referencedObjects = new List<DomObject>();
            foreach (DomObject original in originals)
            {
                foreach (DomMetaAttribute attr in original.Type.Attributes)
                {
                    Object value = original.GetAttribute(attr);
                    if (attr.Type.Type == typeof(DomUri))
                    {
                        DomUri uri = (DomUri)value;
                        if (uri != null && uri.ResolvedObject != null
                           &&!addedObjects.Contains(uri.ResolvedObject))
                        {
                            addedObjects.Add(uri.ResolvedObject);
                            referencedObjects.Add(uri.ResolvedObject);
                        }
                    }
                }
                // References are read from each original and its direct children only; deeper
                // descendants are not inspected.
                foreach (DomObject child in original.Children)
                {
                    foreach (DomMetaAttribute attr in child.Type.Attributes)
                    {
                        Object value = child.GetAttribute(attr);
                        if (attr.Type.Type == typeof(DomUri))
                        {
                            DomUri uri = (DomUri)value;
                            if (uri != null && uri.ResolvedObject != null
                               &&!addedObjects.Contains(uri.ResolvedObject))
                            {
                                addedObjects.Add(uri.ResolvedObject);
                                referencedObjects.Add(uri.ResolvedObject);
                            }
                        }
                    }
                }

            }

            return new List<DomObject>(referencedObjects);
        }

        private void WriteString(MemoryStream stream, String str)
        {
            // The text is written as UTF-8, which is how DeserializeFromGlobalClipboard reads it.
            // ParseDomObject turns the text back into bytes the same way.
            byte[] bytes = Encoding.UTF8.GetBytes(str);
            stream.Write(bytes, 0, bytes.Length);
        }

        private List<DomObject> GetPathToRootTypes(DomObject domObject)
        {
            // Walks up from the object, including it, and stops at the first node whose element is
            // a registered root, or at the top. For C under B under root A the result is [A,B,C];
            // if C is itself a root it is [C].
            List<DomObject> path = new List<DomObject>();
            while (domObject != null)
            {
                path.Add(domObject);
                if (DomSchemaRegistry.GetRootElement(domObject.MetaElement.QualifiedName) != null)
                {
                    break;
                }
                domObject = domObject.Parent;

            }

            path.Reverse();

            return path;

        }

        private void SerializeObject(DomObject domObject, MemoryStream stream)
        {
            List<DomObject> path = GetPathToRootTypes(domObject);
            // Record layout: the collection URI, CRLF, the path length, CRLF, then the persisted
            // clone; ParseClipboard stores that length as the object's tree level.
            DomObject cloneToWrite  = CloneDomObjectPath(path[0], path);
            cloneToWrite.SetCollection(domObject.Collection);
            Uri uri = domObject.Collection.Uri;
            WriteString(stream, uri.OriginalString);
            WriteString(stream, "\r\n");
            WriteString(stream, path.Count.ToString());
            WriteString(stream, "\r\n");
            DomPersister.Write(uri, cloneToWrite, stream);
        }

        private void GlobalClipboardCopy(IList<DomObject> originals)
        {
            // An empty selection writes nothing, so the Windows clipboard keeps its previous
            // contents.
            if (originals.Count > 0)
            {
                DataObject data = new DataObject();
                MemoryStream stream = new MemoryStream(1024);
                // This first line identifies the copy, and DeserializeFromGlobalClipboard reparses
                // only when it differs from the last line it saw.
                String timeStamp = DateTime.Now.ToString() + "\r\n";
                WriteString(stream, timeStamp);
                // References are collected before writing and placed after all copied objects, so
                // in ParseClipboard they follow the last copied object's record.
                IList<DomObject> referenced = GetObjectsReferenced(originals);
                foreach (DomObject original in originals)
                {
                    WriteString(stream, markDomObjectStart);
                    SerializeObject(original, stream);
                    WriteString(stream, markDomObjectEnd);
                }

                foreach (DomObject original in referenced)
                {
                    WriteString(stream, markDomRefObjectStart);
                    SerializeObject(original, stream);
                    WriteString(stream, markDomRefObjectEnd);
                }

                // GetFormat registers the name if it is new; SetDataObject without the copy flag
                // does not keep the data on the clipboard after the application exits.
                DataFormats.Format format = DataFormats.GetFormat(atfClipboardFormat);// Define Clipboard format here.
                data.SetData(format.Name, stream);
                System.Windows.Forms.Clipboard.SetDataObject(data);
            }
        }

        private List<DomObject> GetObjectUpPath(DomObject domObject)
        {
            // The dictionary indexer throws KeyNotFoundException for an object that was not
            // parsed. The first child is followed level minus 1 times, then the list is reversed
            // so the deepest node comes first: level 3 gives [A,B,C], reversed to [C,B,A].
            int level = s_objectLevelMap[domObject];
            int current = 0;
            DomObject parent = domObject;
            List<DomObject> path = new List<DomObject>();
            path.Add(parent);
            while (current < level - 1)
            {
                foreach (DomObject child in parent.Children)
                {
                    path.Add(child);
                    parent = child;
                    break;
                }
                current++;
            }
            path.Reverse();

            return path;
        }

        /// <summary>
        /// Each candidate is detached for the test, so CanInsert judges it as a standalone object,
        /// and is reattached whether or not it is accepted; the parsed node itself is returned, not
        /// a clone.
        /// </summary>
        private DomObject GlobalClipboardCanInsert(DomEditor editor, DomObject domObject)
        {
            List<DomObject> path = GetObjectUpPath(domObject);
            List<DomObject> testHostObject = new List<DomObject>();
            foreach (DomObject obj in path)
            {
                testHostObject.Clear();
                testHostObject.Add(obj);

                DomObject original = obj.Parent;
                obj.SetParent(null, obj.MetaElement);
                if (editor.CanInsert(testHostObject))
                {
                    obj.SetParent(original, obj.MetaElement);
                    return obj;
                }
                obj.SetParent(original, obj.MetaElement);
            }

            return null;
        }

        private IList<DomObject> GetDomObjectsToPaste(DomEditor editor)
        {
            IList<DomObject> domObjects = new List<DomObject>();
            DeserializeFromGlobalClipboard();
            // Reparses first so that the keys match the current clipboard, then picks the node to
            // insert for each copied object in the same way GlobalClipboardCanPaste tested them.
            foreach (DomObject objInMap in s_referencesMap.Keys)
            {
                DomObject obj = GlobalClipboardCanInsert(editor, objInMap);
                domObjects.Add(obj);
            }
            return domObjects;
        }

        /// <summary>
        /// Objects match when they have the same type, the same Value reference (object != compares
        /// references, so two separate boxes of an equal value differ), and DomUri attributes with
        /// equal strings; all other attributes are ignored.
        /// </summary>
        private bool Equal(DomObject objA, DomObject objB)
        {
            if (objA.Type != objB.Type)
                return false;

            if (objA.Value != objB.Value)
                return false;

            foreach (DomMetaAttribute attr in objA.Type.Attributes)
            {
                if (attr.Type.Type == typeof(DomUri))
                {
                    DomUri x = (DomUri)objA.GetAttribute(attr);
                    DomUri y = (DomUri)objB.GetAttribute(attr);
                    if ((x == null) != (y == null) || (x != null && x.ToString() != y.ToString()))
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        private void PasteReferencedObjects(DomEditor editor, DomCollection collection)
        {
            // A referenced object is inserted only when the target collection has no object of its
            // type that Equal matches, which stops repeated pastes from adding duplicates.
            foreach (DomObject objInMap in s_referencesMap.Keys)
            {
                List<DomObject> list = s_referencesMap[objInMap];
                foreach (DomObject obj in list)
                {
                    bool needToInsert = true;
                    List<DomObject> objPath = GetObjectUpPath(obj);
                    // objPath[0] is the deepest node on the path, so the referenced object itself
                    // is compared with the existing objects of its type.
                    IList<DomObject> allObjOfType = collection.FindType(objPath[0].Type);
                    foreach (DomObject o in allObjOfType)
                    {
                        if (Equal(objPath[0], o))
                        {
                            needToInsert = false;
                            break;
                        }
                    }
                    if (needToInsert)
                    {
                        List<DomObject> testHostObject = new List<DomObject>();
                        foreach (DomObject p in objPath)
                        {
                            testHostObject.Clear();
                            testHostObject.Add(p);

                            DomObject original = p.Parent;
                            // Same standalone test as in GlobalClipboardCanInsert. The first node
                            // on the path, from deepest upward, that the editor accepts is
                            // inserted as a clone, and the rest are skipped.
                            p.SetParent(null, p.MetaElement);
                            if (editor.CanInsert(testHostObject))
                            {
                                IList<DomObject> clones = DomObject.Clone(testHostObject);
                                p.SetParent(original, p.MetaElement);
                                editor.Insert(clones);
                                break;
                            }
                            p.SetParent(original, p.MetaElement);
                        }
                    }
                }
            }
        }

        private void DeserializeFromGlobalClipboard()
        {
            IDataObject iData = System.Windows.Forms.Clipboard.GetDataObject();
            if (iData != null)
            {
                object oData = iData.GetData(atfClipboardFormat);
                // The cast throws InvalidCastException if the format's data is not a MemoryStream;
                // if the data is missing, stream is null and the maps stay as they are.
                MemoryStream stream = (MemoryStream)oData;
                if (stream != null)
                {
                    // Within this application the clipboard hands back the written stream (or a
                    // copy of it) left at its end, so it is read from the start.
                    stream.Position = 0;
                    StreamReader reader = new StreamReader(stream);
                    String timeStamp = reader.ReadLine();
                    // An unchanged first line means the same copy, so the maps parsed earlier are
                    // reused; they are cleared only when new content is parsed.
                    if (timeStamp != s_timeStamp)
                    {
                        s_timeStamp = timeStamp;
                        s_objectLevelMap.Clear();
                        s_referencesMap.Clear();
                        String toRead = reader.ReadToEnd();
                        ParseClipboard(toRead);
                    }
                }
            }
        }

        private bool ParseClipboard(String content)
        {
            // For an element "u\r\n3\r\nbody", the first '\r' at index 1 ends the URI, the level
            // is read from the next line, and the body starts after the second CRLF.
            int index = content.IndexOf(markDomObjectStart);
            int nextIndex = content.IndexOf(markDomObjectEnd);
            // The loop continues only while a start marker exists and comes before the next end
            // marker.
            while (nextIndex > index && index >= 0)
            {
                String element = content.Substring(index + markDomObjectStart.Length, nextIndex - index - markDomObjectStart.Length);
                int newLine = element.IndexOf('\r');
                if (newLine <= 0)
                {
                    // A false return leaves the maps holding the records parsed so far, and
                    // s_timeStamp has already been updated, so the same content is not parsed
                    // again.
                    return false;// Incorrect format. 
                }

                String uriString = element.Substring(0, newLine);
                // The Uri constructor throws UriFormatException on text it cannot parse, and
                // nothing here catches it.
                Uri uri = new Uri(uriString);
                // The search is limited to 5 characters, so the level text can be at most 4
                // characters long before its '\r'.
                int nextNewLine = element.IndexOf('\r', newLine + 2, 5);//Since only the tree levels, the index shouldn't be too long
                if (nextNewLine <= 0)
                {
                    return false;// Incorrect format. 
                }

                // With newLine 1 and nextNewLine 4, this takes 3 characters, "3\r\n"; TryParse
                // accepts the trailing CR LF as trailing white space.
                String treeLevelString = element.Substring(newLine + 2, nextNewLine - newLine);
                int treeLevel;
                if (!int.TryParse(treeLevelString, out treeLevel))
                {
                    return false;
                }
                element = element.Substring(nextNewLine + 2, element.Length - nextNewLine - 2);
                DomObject original = ParseDomObject(uri, element);
                if (original == null)
                {
                    return false;
                }
                s_objectLevelMap.Add(original, treeLevel);

                List<DomObject> refsList = new List<DomObject>();
                // The consumed record is cut off, so all later IndexOf calls search only the text
                // that remains.
                content = content.Substring(nextIndex + markDomObjectEnd.Length, content.Length - nextIndex - markDomObjectEnd.Length);
                int indexRef = content.IndexOf(markDomRefObjectStart);
                // A referenced record is taken only when its marker sits right at the start of the
                // remaining text. Copying A and B with a reference X therefore gives A mapped to
                // an empty list and B mapped to [X].
                while (indexRef == 0)
                {
                    int nextIndexRef = content.IndexOf(markDomRefObjectEnd);
                    // A missing end marker gives -1, which is less than 0, so the parse stops.
                    if (nextIndexRef < indexRef)
                    {
                        return false;
                    }
                    String elementRef = content.Substring(indexRef + markDomRefObjectStart.Length, nextIndexRef - indexRef - markDomRefObjectStart.Length);
                    newLine = elementRef.IndexOf('\r');
                    if (newLine <= 0)
                    {
                        return false;// Incorrect format. 
                    }

                    uriString = elementRef.Substring(0, newLine);
                    uri = new Uri(uriString);
                    nextNewLine = elementRef.IndexOf('\r', newLine + 2, 5);//Since only the tree levels, the index shouldn't be too long
                    if (nextNewLine <= 0)
                    {
                        return false;// Incorrect format. 
                    }

                    treeLevelString = elementRef.Substring(newLine + 2, nextNewLine - newLine);
                    if (!int.TryParse(treeLevelString, out treeLevel))
                    {
                        return false;
                    }

                    elementRef = elementRef.Substring(nextNewLine + 2, elementRef.Length - nextNewLine - 2);
                    DomObject reference = ParseDomObject(uri, elementRef);
                    if (reference == null)
                    {
                        return false;
                    }
                    refsList.Add(reference);
                    s_objectLevelMap.Add(reference, treeLevel);

                    content = content.Substring(nextIndexRef + markDomRefObjectEnd.Length, content.Length - nextIndexRef - markDomRefObjectEnd.Length);
                    indexRef = content.IndexOf(markDomRefObjectStart);
                }
                s_referencesMap.Add(original, refsList);

                index = content.IndexOf(markDomObjectStart);
                nextIndex = content.IndexOf(markDomObjectEnd);
            }

            return true;
        }

        private DomObject ParseDomObject(Uri uri, String elementContent)
        {
            // The record text is encoded back to UTF-8, matching WriteString, and the stream is
            // rewound so DomPersister.Read starts at the first byte.
            byte[] bytes = Encoding.UTF8.GetBytes(elementContent);
            MemoryStream steram = new MemoryStream(bytes.Length);
            steram.Write(bytes, 0, bytes.Length);
            steram.Seek(0, SeekOrigin.Begin);
            DomObject original = DomPersister.Read(uri, steram);
            steram.Close();
            return original;
        }

        private void RegisterSettings(PluginDictionary plugins)
        {
        }
        private void CheckEditor(DomEditor editor)
        {
            // Every public operation calls this first, so a null editor fails at once; the message
            // text is passed as the parameter name.
            if (editor == null)
                throw new ArgumentNullException("editor can't be null");
        }

        /// <summary>
        /// Gets or sets whether the global clipboard is used</summary>
        [DefaultValue ( false )]
		public bool EnableGlobalClipboard
        {
            // The property is per instance but its backing field is static, so setting it on one
            // instance changes global clipboard use for all of them.
            get { return s_globalClipboardEnabled; }
            set { s_globalClipboardEnabled = value; }
        }
        static bool s_globalClipboardEnabled = false;
        
        /// <summary>
        /// Local ATF clipboard</summary>
        static IList<DomObject> s_clipboard = new List<DomObject>();

    }
}

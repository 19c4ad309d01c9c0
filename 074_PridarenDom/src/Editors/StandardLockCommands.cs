using System;
using System.Collections.Generic;

using Pridaren.Collections;
using Pridaren.Editors.Models;
using Pridaren.Editors.Services;

using Pridaren.Editors.Plugins;

using Pridaren.Editors.Selection;

namespace Pridaren.Dom.Editors
{
    /// <summary>
    /// Library to support the lock and unlock command; Adds lock and unlock capability to the
    /// object editor during initialization.
    /// </summary>
    /// <remarks>
    /// This plugin provides helper functions to check document elements are locked. Instead of
    /// subscribing to the DomRepository/DocumentRegistry events the client plugins can create an
    /// instance of this class, set its CommandContext, and query it for modifications. The functions
    /// provided, which are design to be called in AttributeChanging, ValueChanging, ChildInserting,
    /// ... throw exceptions if the object has been locked. There are also helper functions to query
    /// the locked state of objects without exceptions.</remarks>
    public class StandardLockCommands : EditorCommandPlugin
    {
        /// <summary>
        /// Returns whether the input DomObject is locked or not; Checks the object and each ancestor
        /// to see whether the object itself is locked.</summary>
        /// <param name="domObject">The object to test</param>
        /// <returns>Whether the object is locked</returns>
        public static bool IsLocked(DomObject domObject)
        {
            // Walks from the object up through every parent, so an item counts as locked when it
            // or any ancestor has ILockable with IsLocked set. Uses no cache, so it can be called
            // without an instance.
            return FindLockedAncestor(domObject) != null;
        }

        #region IInitializable Interface
        /// <summary>
        /// Subscribes to repository events</summary>
        /// <param name="plugins"></param>
        /// <returns>True iff initialization succeeded.</returns>
        protected override bool Init(PluginDictionary plugins)
        {
            // Nothing is hooked or registered if the base plugin fails to initialize.
            if (!base.Init(plugins))
                return false;

            DomRepository repository = DomEditor.Repository;
            // These handlers run before each change and throw to veto it, so every edit to a
            // locked subtree is refused at repository level, whichever command started it.
            repository.AttributeChanging += repository_AttributeChanging;
            repository.ChildRemoving += repository_ChildRemoving;
            repository.ChildInserting += repository_ChildInserting;
            repository.ValueChanging += repository_ValueChanging;

            CommandServices.RegisterCommand(CommandService, StandardCommand.EditLock, CommandVisibility.Menu | CommandVisibility.Toolbar, this);
            CommandServices.RegisterCommand(CommandService, StandardCommand.EditUnlock, CommandVisibility.Menu | CommandVisibility.Toolbar, this);
            return true;
        }
        #endregion

        #region IContextCommandClient
        /// <summary>
        /// Returns an enumeration of item command tags that this component handles. The tag
        /// could be any object type, although typically it is a string or other object that
        /// uniquely identifies a command</summary>
        /// <param name="target">Target to get context menu items for</param>
        /// <param name="clicked">Target's object that user has clicked</param>
        /// <returns>Enumeration of item command tags this component handles, which may be
        /// empty</returns>
        public override IEnumerable<object> GetPopupCommandTags(Object target, Object clicked)
        {
            // Both tags are always offered; whether each one is enabled is decided later by
            // DoCommand with doing set to false.
            return new List<object> { StandardCommand.EditLock, StandardCommand.EditUnlock };
        }

        /// <summary>
        /// Applies a command invoked on the given editor
        /// Should never be called for commands that do not modify the document.</summary>
        /// <param name="commandTag">Item command tag</param>
        /// <param name="editor">The current document editor</param>
        /// <param name="doing">If true, do the command. If false, query whether item is enabled;
        /// this is always true for Lock and Unlock.</param>
        /// <returns>True iff command was successful</returns>
        protected override bool DoCommand(Object commandTag, DomEditor editor, bool doing)
        {
            bool success = false;
            // Any tag that is not a StandardCommand, or is some other StandardCommand, reports
            // failure.
            if (commandTag is StandardCommand)
            {
                DomEditorContext context = editor.Context;
                Multiselection<Path<DomObject>> selection = context.Selection;
                switch ((StandardCommand)commandTag)
                {
                    case StandardCommand.EditLock:
                        success = DoLock(selection, doing, true);
                        break;
                    case StandardCommand.EditUnlock:
                        success = DoLock(selection, doing, false);
                        break;
                }
            }
            return success;
        }

        /// <summary>
        /// Gets description of command for display in UI</summary>
        /// <param name="commandTag">Item command tag</param>
        /// <param name="editor">The current document editor</param>
        /// <returns>Command's description</returns>
        protected override string GetCommandName(Object commandTag, DomEditor editor)
        {
            switch ((StandardCommand)commandTag)
            {
                case StandardCommand.EditLock:
                    return Localization.LockSelection;
                case StandardCommand.EditUnlock:
                    return Localization.UnlockSelection;
                default:
                    return string.Empty;
            }
        }
        #endregion

        #region IInstancingClient
        /// <summary>
        /// Called when a new document is made active</summary>
        /// <param name="target">Document being activated</param>
        public override void ActivateTarget(Pridaren.Editors.Services.CommandContext target)
        {
            // Detach from the previous document's recorder first, so ClearCache is never
            // subscribed to two recorders at once.
            if (m_recorder != null)
            {
                m_recorder.CommandCancelled -= ClearCache;
                m_recorder.CommandEnding -= ClearCache;
                m_recorder = null;
            }
            DomEditor editor = target as DomEditor;
            if (editor != null && editor.Context != null)
            {
                m_recorder = editor.Context.Recorder;
                // The lock-free cache is only valid inside one command. Clearing it when a command
                // ends or is cancelled stops a later lock change from being hidden by a stale
                // entry.
                m_recorder.CommandCancelled += ClearCache;
                m_recorder.CommandEnding += ClearCache;
            }
            // The cache may hold objects from the previously active document, so it is always
            // emptied on switch.
            ClearCache(null, null);

            base.ActivateTarget(target);
        }
        #endregion

        #region Private Functions
        /// <summary>
        /// Clear items from cache</summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ClearCache(object sender, EventArgs e)
        {
            m_lockFreeCache.Clear();
        }

        #region Repository Event Event Handlers
        private void repository_AttributeChanging(object sender, AttributeEventArgs e)
        {
            // Only changes that are not flagged Mutable are checked; mutable changes pass through
            // without any lock test.
            if (!e.Mutable)
            {
                ILockable iLocked = e.DomObject.CreateInterface<ILockable>();
                // Changing the object's own LockedAttribute skips the check entirely, so a locked
                // item can still be unlocked. Any other attribute goes through the ancestor check.
                if (iLocked == null || !ReferenceEquals(iLocked.LockedAttribute, e.MetaAttribute))
                {
                    // Check to make sure that parent is not locked.  If iLocked is not null and the
                    // IsLocked attribute is changing, then the object itself is allowed to be
                    // changed.  If we don't find a locked ancestor, the command can go through.
                    CheckNotLocked(e.DomObject);
                }
            }
        }

        private void repository_ValueChanging(object sender, ValueEventArgs e)
        {
            if (!e.Mutable)
            {
                CheckNotLocked(e.DomObject);
            }
        }

        private void repository_ChildInserting(object sender, ChildEventArgs e)
        {
            if (!e.Mutable)
            {
                // Inserting is blocked when the parent, or one of its ancestors, is locked.
                CheckNotLocked(e.Parent);
            }
        }

        private void repository_ChildRemoving(object sender, ChildEventArgs e)
        {
            if (!e.Mutable)
            {
                // Removing is refused if either the child itself or the parent chain is locked.
                // This means a locked child cannot be deleted from an unlocked parent.
                CheckNotLocked(e.OldChild);
                CheckNotLocked(e.Parent);
            }
        }
        #endregion

        /// <summary>
        /// All-or-nothing. An empty selection, or any selected item without ILockable, disables the
        /// command and nothing is changed. Lock and unlock share this path, with value deciding the
        /// new IsLocked state.
        /// </summary>
        private static bool DoLock(Multiselection<Path<DomObject>> selection, bool doing, bool value)
        {
            bool success = selection.Count > 0;

            // Make sure every item in the selection has ILockable
            foreach (Path<DomObject> path in selection)
            {
                ILockable locked = path.Last.CreateInterface<ILockable>();
                if (locked == null)
                {
                    success = false;
                    break;
                }
            }

            if (success && doing)
            {
                foreach (Path<DomObject> path in selection)
                {
                    ILockable locked = path.Last.CreateInterface<ILockable>();
                    if (locked != null)
                    {
                        locked.IsLocked = value;
                    }
                }
            }
            return success;
        }

        /// <summary>
        /// Throw an exception if any of the locked objects are 'domObject'; The exception gives
        /// some information about the offending object, such as its name</summary>
        /// <param name="domObject">DomObject that we are checking for locked ancestors</param>
        private void CheckNotLocked(DomObject domObject)
        {
            DomObject offender = FindLockedAncestorWithCache(domObject);
            if (offender != null)
            {
                string nameStr = "";
                INameable offenderInterface = offender.CreateInterface<INameable>();
                if (offenderInterface != null)
                {
                    nameStr = "\"" + offenderInterface.Name + "\"";
                }
                // The name is quoted only when the object has INameable; otherwise the message
                // reads "Object  is locked".
                throw new InvalidTransactionException("Object " + nameStr + " is locked");
            }
        }

        /// <summary>
        /// Returns DomObject that is locked; Search through ancestry tree to see whether any ancestor
        /// of 'domObject' is locked</summary>
        /// <param name="domObject">DomObject to check</param>
        /// <returns>DomObject that is locked, not necessarily 'domObject'. Returns null if no
        /// object found</returns>
        private DomObject FindLockedAncestorWithCache(DomObject domObject)
        {
            // Same walk as FindLockedAncestor, except that parents already known to be unlocked
            // end the search early. The starting object itself is never read from the cache or
            // added to it.
            List<DomObject> passed = new List<DomObject>();
            while (domObject != null)
            {
                ILockable locked = domObject.CreateInterface<ILockable>();
                if (locked != null)
                {
                    if (locked.IsLocked) // break out of loop if we found the locked element
                    {
                        return domObject;
                    }
                }

                // go to parent of domObject
                domObject = domObject.Parent;

                if (domObject != null)
                {
                    // if item exists in cache, then we know it is not locked
                    if (m_lockFreeCache.Contains(domObject))
                    {
                        // this object is safe, meaning we will not encounter a locked object later;
                        // hence, the search ends
                        break;
                    }

                    // the parent is cached only once the whole walk has found no lock
                    passed.Add(domObject);
                }
            }
            ;
            // no locked object was found, so every parent passed is safe: put that fact in the
            // cache...will check against this later
            foreach (DomObject safe in passed)
                m_lockFreeCache.Add(safe);
            return null;
        }

        /// <summary>
        /// Returns DomObject that is locked; Search through ancestry tree to see whether any ancestor
        /// of 'domObject' is locked</summary>
        /// <param name="domObject">DomObject to check</param>
        /// <returns>DomObject that is locked, not necessarily 'domObject'. Returns null if no
        /// object found</returns>
        private static DomObject FindLockedAncestor(DomObject domObject)
        {
            while (domObject != null)
            {
                ILockable locked = domObject.CreateInterface<ILockable>();
                if (locked != null)
                {
                    if (locked.IsLocked) // break out of loop if we found the locked element
                    {
                        return domObject;
                    }
                }
                domObject = domObject.Parent;
            }
            ;
            return null;
        }

        /// <summary>
        /// Holds objects found to have no locked ancestor. It is emptied whenever a recorded
        /// command ends or is cancelled, or the active document changes.
        /// </summary>
        private Set<DomObject> m_lockFreeCache = new Set<DomObject>();
        private Pridaren.Editors.Commands.LogicalCommandRecorder<Path<DomObject>> m_recorder;
        #endregion
    }
}

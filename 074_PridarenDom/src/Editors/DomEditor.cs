using System;
using System.Windows.Forms;
using System.Collections.Generic;
using System.ComponentModel;
using Pridaren.Collections;
using Pridaren.Editors.Plugins;
using Pridaren.Editors.Commands;
using Pridaren.Editors.Services;
using System.Collections.ObjectModel;

using Pridaren.Editors.Selection;

namespace Pridaren.Dom.Editors
{
    /// <summary>
    /// Abstract CAL editor that edits one or more DomEditorContexts within a DomRepository,
    /// As DomEditors is a CommandContext, see the base class documentation for more detail.  
    /// <see cref="Pridaren.Editors.Services.CommandContext"/></summary>
    public abstract class DomEditor : CommandContext
    {
        /// <summary>
        /// Initialize the editor
        /// Override the base and register the DomEditorContext.ActiveContextChanged event
        /// If this is the first time Init() has been called (only for this editor)
        /// register the repository delegates to handle document changes
        /// </summary>
        /// <param name="plugins">The list of plugins available to this <see cref="DomEditor"/></param>
        protected override bool Init(PluginDictionary plugins)
        {
            // Registration happens only when the base Init succeeds. On failure this editor is not
            // added to the shared list and gets no change notices.
            if (base.Init(plugins))
            {
                // The repository and the active-context event are static and shared, so their
                // handlers are subscribed once for all editors. Each editor still joins s_editors
                // below, and these static handlers forward to it from there.
                if (!s_initialized)
                {
                    s_initialized = true;
                    s_repository.AttributeChanged += new EventHandler<AttributeEventArgs>(repository_AttributeChanged);
                    s_repository.ValueChanged += new EventHandler<ValueEventArgs>(repository_ValueChanged);
                    s_repository.ChildInserted += new EventHandler<ChildEventArgs>(repository_ChildInserted);
                    s_repository.ChildRemoved += new EventHandler<ChildEventArgs>(repository_ChildRemoved);
                    s_repository.CollectionInserted += new EventHandler<CollectionEventArgs>(repository_CollectionInserted);
                    s_repository.CollectionRemoved += new EventHandler<CollectionEventArgs>(repository_CollectionRemoved);
                    s_repository.CollectionReloaded += new EventHandler<CollectionEventArgs>(repository_CollectionReloaded);
                    DomEditorContext.ActiveContextChanged += new EventHandler(DomEditorContext_ActiveContextChanged);
                }

                // Every editor whose Init succeeds is appended here. The static handlers forward
                // notices in this order.
                s_editors.Add(this);
                return true;
            }
            return false;
        }

        /// <summary>
        /// DomEditorContext currently associated with this editor
        /// may be null if there is no associated context
        /// </summary>
        public DomEditorContext Context
        {
            get { return m_context; }
        }

        /// <summary>
        /// Gets a context based on the currently open DomEditorContext's
        /// </summary>
        /// <param name="openContexts">The list of currently open contexts</param>
        /// <returns>Returns the currently active context
        /// Override to return an alternate context</returns>
        protected virtual DomEditorContext SelectContext(IEnumerable<DomEditorContext> openContexts)
        {
            // The default ignores openContexts and follows the globally active context. It may
            // return null.
            return DomEditorContext.ActiveContext;
        }

        /// <summary>
        /// Gets the list of selections managed in each context based on the given selectionKeys
        /// </summary>
        /// <returns>List containing all of the selections
        /// This list will be empty if no selections have been made</returns>
        public IEnumerable<Multiselection<Path<DomObject>>> GetSelections()
        {
            foreach (object selectionKey in SelectionKeys)
                yield return Context.GetSelection(selectionKey);
        }

        /// <summary>
        /// The keys used to manage selections when calling DomEditorContext.GetSelection(selectionKey)
        /// All selections for each key will be managed
        /// By default, SelectionKeys contains DomEditorContext.MainSelectionKey
        /// </summary>
        public IList<object> SelectionKeys
        {
            get { return m_selectionKeys; }
            set 
            {
                // The keys are copied into a read-only list, so later changes to the caller's list
                // do not affect this editor. A null value throws from the List constructor.
                ReadOnlyCollection<object> keys = new ReadOnlyCollection<object>(new List<object>(value));
                if (m_context != null)
                    DetachSelectionHandlers();
                m_selectionKeys = keys;
                if (m_context != null)
                    AttachSelectionHandlers();
                // force a rebind to insure that the correct selection keys are being managed
                Rebind();
            }
        }

        /// <summary>
        /// Unbind to be called when empty or last editor context is lost
        /// </summary>
        protected virtual void Unbind()
        {
        }

        /// <summary>
        /// Bind to be called when an editor context is available
        /// </summary>
        protected virtual void Bind()
        {
        }

        /// <summary>
        /// Called before editor context selection has changed
        /// </summary>
        protected virtual void OnContextSelectionChanging()
        {
        }

        /// <summary>
        /// Forwards selection changing to the virtual OnContextSelectionChanging()</summary>
        /// <param name="sender">Context that selection has changed in</param>
        /// <param name="e">Event args</param>
        private void context_SelectionChanging(object sender, EventArgs e)
        {
            OnContextSelectionChanging();
        }

        /// <summary>
        /// Called after editor context selection has changed
        /// </summary>
        protected virtual void OnContextSelectionChanged()
        {
        }

        /// <summary>
        /// Forwards selection changed to the virtual OnContextSelectionChanged()</summary>
        /// <param name="sender">Context that selection has changed in</param>
        /// <param name="e">Event args</param>
        private void context_SelectionChanged(object sender, EventArgs e)
        {
            OnContextSelectionChanged();
        }

        /// <summary>
        /// Rebind the editor to the current context
        /// </summary>
        public void Rebind()
        {
            DomEditorContext context = SelectContext(DomEditorContext.OpenContexts);
            // Nothing happens when the selected context is the same one. Use ForceRebind to rerun
            // Unbind and Bind without a context change.
            if (m_context != context)
            {
                if (m_context != null)
                {
                    // Handlers are detached from the old context's selections before m_context
                    // changes. GetSelections reads Context, so after the assignment it would reach
                    // the new context's selections instead.
                    DetachSelectionHandlers();
                    Unbind();
                }
                // The new context is stored before Bind, so Bind and the GetSelections call after
                // it both work against the new context.
                m_context = context;
                if (context != null)
                {
                    Bind();
                    AttachSelectionHandlers();
                }
            }
        }

        private void AttachSelectionHandlers()
        {
            foreach (Multiselection<Path<DomObject>> selection in GetSelections())
            {
                selection.Changing += context_SelectionChanging;
                selection.Changed += context_SelectionChanged;
            }
        }

        private void DetachSelectionHandlers()
        {
            foreach (Multiselection<Path<DomObject>> selection in GetSelections())
            {
                selection.Changing -= context_SelectionChanging;
                selection.Changed -= context_SelectionChanged;
            }
        }

        /// <summary>
        /// Forced rebind of the editor.
        /// </summary>
        public void ForceRebind()
        {
            // Only Unbind and Bind run here. Selection handlers stay attached, and nothing happens
            // when there is no context.
            if (m_context != null)
            {
                Unbind();
                Bind();
            }
        }

        /// <summary>
        /// Activate the associated context
        /// </summary>
        /// <param name="control">
        /// The <see cref="Control"/> that needs to 
        /// handle the command that was dispatched</param>
        public override void Activate(Control control)
        {
            if (Context != null)
                DomEditorContext.ActiveContext = Context;
            base.Activate(control);
        }

        // Repository property accessor
        // Static because documents may reside in more than one editor/context
        public static DomRepository Repository{get{return s_repository;}}

        /// <summary>
        /// Gets the selected objects in paths for the current context
        /// </summary>
        public virtual ICollection<Path<DomObject>> LogicalSelection
        {
            get
            {
                // A fresh list is built on every call from snapshots, so callers may keep or
                // change it without affecting the selections. It is empty when there is no
                // context.
                List<Path<DomObject>> list = new List<Path<DomObject>>();
                if (m_context != null)
                    foreach (Multiselection<Path<DomObject>> selection in m_context.GetSelections(SelectionKeys))
                        list.AddRange(selection.GetSnapshot());
                return list;
            }
        }        

        /// <summary>
        /// Gets all the objects in paths for the current context
        /// </summary>
        public virtual ICollection<Path<DomObject>> AllObjects
        {
            get
            {
                // By default all objects means the selected ones, so IsEmpty is true whenever
                // nothing is selected.
                return LogicalSelection;
            }
        }

        /// <summary>
        /// Returns true if empty. By default, empty is true when AllObjects
        /// is an empty list.
        /// </summary>
        public virtual bool IsEmpty
        {
            get
            {
                // Each call rebuilds the full list through AllObjects, so checking emptiness costs
                // as much as reading the objects.
                return AllObjects.Count == 0;
            }
        }

        /// <summary>
        /// Return a list of clones of DomObjects
        /// </summary>
        /// <param name="domObjects">List of DomObjects to clone</param>
        /// <returns>List of cloned DomObjects</returns>
        public virtual IList<DomObject> Copy(IList<DomObject>domObjects)
        {
            // The copies come from DomObject.Clone and do not change the given objects.
            return DomObject.Clone(domObjects);
        }

        /// <summary>
        /// Determine if list of DomObjects can be inserted
        /// </summary>
        /// <param name="domObjects">DomObjects to test for insertion</param>
        /// <returns>True if they can be inserted; otherwise, false.
        /// True will only be returned if all domObjects can be inserted</returns>
        public virtual bool CanInsert(ICollection<DomObject> domObjects)
        {
            // An empty collection returns true, because no element fails the check.
            foreach (DomObject domObject in domObjects)
                if (!CanInsert(domObject))
                    return false;
            return true;
        }

        /// <summary>
        /// Determine if a DomObject can be inserted
        /// </summary>
        /// <param name="domObject">DomObject to test for insertion</param>
        /// <returns>True if it can be inserted; otherwise, false</returns>
        protected virtual bool CanInsert(DomObject domObject)
        {
            // By default nothing is insertable, so Convert rejects every plugin result until a
            // subclass overrides this.
            return false;
        }

        /// <summary>
        /// Insert a list of DomObjects
        /// </summary>
        /// <param name="domObjects">List of DomObjects to insert</param>
        /// <returns>The inserted DomObjects</returns>
        public virtual ICollection<DomObject> Insert(ICollection<DomObject> domObjects)
        {
            List<DomObject> insertions = new List<DomObject>();
            foreach (DomObject domObject in domObjects)
                insertions.Add(Insert(domObject));
            return insertions;
        }

        /// <summary>
        /// Insert a DomObject.  Override to implement editor specific insertion.
        /// </summary>
        /// <param name="domObject">DomObject to insert</param>
        protected virtual DomObject Insert(DomObject domObject)
        {
            // Subclasses that allow insertion through CanInsert must also override this, or Drop
            // throws inside the recorded command.
            throw new InvalidOperationException("Can't insert");
        }

        /// <summary>
        /// Find plugin to convert dataObject to DomObject(s)
        /// </summary>
        /// <param name="dataObject">Data to convert</param>
        /// <returns>ICollection of converted DomObject. This collection
        /// will be null if conversion was not successful</returns>
        public ICollection<DomObject> Convert(IDataObject dataObject)
        {
            IEnumerable<IDropConverterPlugin> plugins =
                Plugins.GetPlugins<IDropConverterPlugin>();
            foreach (IDropConverterPlugin plugin in plugins)
            {
                try
                {
                    ICollection<DomObject> domObjects = plugin.Convert(dataObject, this);
                    // The first plugin that returns a non-empty collection accepted by CanInsert
                    // wins. A null result, an empty result or a rejected result moves on to the
                    // next plugin.
                    if (domObjects != null && domObjects.Count > 0 && CanInsert(domObjects))
                    {
                        return domObjects;
                    }
                }
                catch (Exception ex)
                {
                    // A throwing plugin is reported on the status line and does not stop the
                    // search. The remaining plugins are still tried.
                    ShowStatus(Localization.DragAndDropError + ": " + ex.Message);
                }
            }
            // Null means no plugin produced insertable objects, including when no drop plugins are
            // registered.
            return null;
        }

        /// <summary>
        /// Selects and inserts a collection of DomObjects
        /// </summary>
        /// <param name="domObjects">Collection of DomObjects to insert</param>
        protected void Drop(ICollection<DomObject> domObjects)
        {
            Drop(domObjects, true);
        }

        /// <summary>
        /// Inserts a collection of DomObjects with the option of selecting the
        /// DomObjects after they have been inserted.
        /// </summary>
        /// <param name="domObjects">Collection of DomObjects to insert</param>
        /// <param name="selectDroppedObjects">Select after insert</param>
        protected void Drop(ICollection<DomObject> domObjects, bool selectDroppedObjects)
        {
            // A null or empty collection, or no current context, does nothing. No command is
            // recorded and no status is shown.
            if (domObjects != null && domObjects.Count > 0 && Context != null)
            {
                LogicalCommandRecorder<Path<DomObject>> recorder = Context.Recorder;
                // The insertion and the selection change run inside one logical command, so a
                // single undo reverts both.
                recorder.DoLogicalCommand(delegate
                {
                    ICollection<DomObject> insertions = Insert(domObjects);
                    if (selectDroppedObjects)
                    {
                        // The result of Insert is selected, not the input, because Insert may
                        // return different objects than it was given.
                        List<Path<DomObject>> list = new List<Path<DomObject>>(insertions.Count);
                        foreach (DomObject insertion in insertions)
                            if (insertion != null)
                                list.Add(new Path<DomObject>(insertion.GetPath()));
                        // The main Selection is replaced with the inserted objects, whatever keys
                        // SelectionKeys holds.
                        Context.Selection.SetRange(list);
                    }
                }, Localization.DragAndDrop);
                ShowStatus(Localization.DragAndDrop);
            }
        }

        protected virtual void OnAttributeChanged(object sender, AttributeEventArgs e) { }
        protected virtual void OnValueChanged(object sender, ValueEventArgs e) { }
        protected virtual void OnChildInserted(object sender, ChildEventArgs e) { }
        protected virtual void OnChildRemoved(object sender, ChildEventArgs e) { }
        protected virtual void OnCollectionInserted(object sender, CollectionEventArgs e) { }
        protected virtual void OnCollectionRemoved(object sender, CollectionEventArgs e) { }
        protected virtual void OnCollectionReloaded(object sender, CollectionEventArgs e) { }

        /// <summary>
        /// Invoked when the DomEditorContext.ActiveContext changes.  This will apply across all
        /// editors created for each CommandContext.
        /// Forwards rebinds to each editor
        /// </summary>
        /// <param name="sender">Event sender</param>
        /// <param name="e">EventArgs <see cref="EventArgs"/></param>
        private static void DomEditorContext_ActiveContextChanged(object sender, EventArgs e)
        {
            // One change of active context rebinds every registered editor, each through its own
            // SelectContext.
            foreach (DomEditor editor in s_editors)                
                editor.Rebind();
        }

        /// <summary>
        /// Forwards repository changes to all editors
        /// </summary>
        /// <param name="sender">Editor or DOM object since common DOM delegate</param>
        /// <param name="e">Change event argument data</param>
        static void repository_AttributeChanged(object sender, AttributeEventArgs e)
        {
            // Each repository notice goes to every registered editor through its virtual hook,
            // whatever context the editor is bound to.
            foreach (DomEditor editor in s_editors)
                editor.OnAttributeChanged(sender, e);
        }
        /// <summary>
        /// Forwards repository changes to all editors
        /// </summary>
        /// <param name="sender">Editor or DOM object since common DOM delegate</param>
        /// <param name="e">Change event argument data</param>
        static void repository_ValueChanged(object sender, ValueEventArgs e)
        {
            foreach (DomEditor editor in s_editors)
                editor.OnValueChanged(sender, e);
        }
        /// <summary>
        /// Forwards repository changes to all editors
        /// </summary>
        /// <param name="sender">Editor or DOM object since common DOM delegate</param>
        /// <param name="e">Change event argument data</param>
        static void repository_ChildInserted(object sender, ChildEventArgs e)
        {
            foreach (DomEditor editor in s_editors)
                editor.OnChildInserted(sender, e);
        }
        /// <summary>
        /// Forwards repository changes to all editors
        /// </summary>
        /// <param name="sender">Editor or DOM object since common DOM delegate</param>
        /// <param name="e">Change event argument data</param>
        static void repository_ChildRemoved(object sender, ChildEventArgs e)
        {
            foreach (DomEditor editor in s_editors)
                editor.OnChildRemoved(sender, e);
        }
        /// <summary>
        /// Forwards repository changes to all editors
        /// </summary>
        /// <param name="sender">Editor or DOM object since common DOM delegate</param>
        /// <param name="e">Change event argument data</param>
        static void repository_CollectionInserted(object sender, CollectionEventArgs e)
        {
            foreach (DomEditor editor in s_editors)
                editor.OnCollectionInserted(sender, e);
        }
        /// <summary>
        /// Forwards repository changes to all editors
        /// </summary>
        /// <param name="sender">Editor or DOM object since common DOM delegate</param>
        /// <param name="e">Change event argument data</param>
        static void repository_CollectionRemoved(object sender, CollectionEventArgs e)
        {
            foreach (DomEditor editor in s_editors)
                editor.OnCollectionRemoved(sender, e);
        }
        /// <summary>
        /// Forwards repository changes to all editors
        /// </summary>
        /// <param name="sender">Editor or DOM object since common DOM delegate</param>
        /// <param name="e">Change event argument data</param>
        static void repository_CollectionReloaded(object sender, CollectionEventArgs e)
        {
            foreach (DomEditor editor in s_editors)
                editor.OnCollectionReloaded(sender, e);
        }

        private DomEditorContext m_context;
        /// <summary>
        /// By default only the main selection key is managed.
        /// </summary>
        private ReadOnlyCollection<object> m_selectionKeys =
            new ReadOnlyCollection<object>(new object[] { DomEditorContext.MainSelectionKey });

        private static bool s_initialized;
        /// <summary>
        /// One repository is shared by all editors, so documents stay common across editors and
        /// contexts.
        /// </summary>
        private static DomRepository s_repository = new DomRepository();
        private static List<DomEditor> s_editors = new List<DomEditor>();
    }
}

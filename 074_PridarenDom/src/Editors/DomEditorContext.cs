using System;
using System.Collections.Generic;
using System.Windows.Forms;

using Pridaren.Collections;

using Pridaren.Editors.Commands;
using Pridaren.Utilities;

using Pridaren.Editors.Selection;

namespace Pridaren.Dom.Editors
{
    /// <summary>
    /// Abstract class containing a list of opened <see cref="DomEditorContext"/> objects, and methods to modify the list</summary>
    public abstract class DomEditorContext : IDisposable
    {
        /// <summary>
        /// Gets the 
        /// <see cref="DomEditorContext"/>
        /// which is currently in focus (e.g., GetActiveContext().DataContext)</summary>
        public static DomEditorContext ActiveContext
        {
            get
            {
                // The front of s_contexts is the active context; with none open, this is null.
                if (s_contexts.Count > 0)
                {
                    return s_contexts[0];
                }
                
                return null;
            }
            set
            {
                // The current front is captured before the move, so re-activating the context
                // already in front raises no event. For example, [A, B, C] with B set gives [B, A,
                // C] and one event; setting B again raises none.
                DomEditorContext old = ActiveContext;
                // Remove then Insert keeps each context in the list once, with the most recently
                // active first.
                s_contexts.Remove(value);
                s_contexts.Insert(0, value);

                if (old != ActiveContext)
                {
                    OnActiveContextChanged(EventArgs.Empty);
                }
            }
        }

        /// <summary>Called when ActiveContext has changed</summary>
        public static event EventHandler ActiveContextChanged;

        /// <summary>Gets list of open contexts, least recently active at the end</summary>
        public static IEnumerable<DomEditorContext> OpenContexts
        {
            // This is the live list, reordered whenever the active context changes.
            get { return s_contexts; }
        }

        /// <summary>
        /// Adds a newly opened
        /// <see cref="DomEditorContext"/>
        ///  to the list of contexts. Should be called at the end of an overriding
        ///  <see cref="DomEditorContext"/>
        ///  constructor.
        ///  This also adds it to the s_collectionInfo dictionary.</summary>
        /// <param name="context">Newly opened <see cref="DomEditorContext"/></param>
        public static void OpenContext(DomEditorContext context)
        {
            CollectionInfo c = new CollectionInfo();
            c.OwningContext = context;
            // Dictionary.Add throws ArgumentException if this collection is already registered.
            // Registration comes before activation, so ActiveContextChanged handlers already find
            // the collection in s_collectionInfo.
            s_collectionInfo.Add(context.MasterCollection, c);
            ActiveContext = context;
        }

        /// <summary>
        /// Removes the given <see cref="DomEditorContext"/>
        ///  from the list of contexts.
        ///  This also removes the context's master collection from the s_collectionInfo dictionary</summary>
        /// <param name="context"><see cref="DomEditorContext"/> being closed</param>
        public static void CloseContext(DomEditorContext context)
        {
            // The event is raised only if the closed context was in front; the next context in the
            // list then becomes active, or null if none is left.
            DomEditorContext old = ActiveContext;
            s_contexts.Remove(context);
            s_collectionInfo.Remove(context.MasterCollection);

            if (context == old)
            {
                OnActiveContextChanged(EventArgs.Empty);
            }
        }

        /// <summary>
        /// Raises the static ActiveContextChanged event</summary>
        /// <param name="e"><see cref="EventArgs"/></param>
        private static void OnActiveContextChanged(EventArgs e)
        {
            // The local copy keeps a handler that unsubscribes between the null check and the call
            // from causing a NullReferenceException. The sender is null because the event is
            // static.
            EventHandler handler = ActiveContextChanged;
            if (handler != null)
            {
                handler(null, e);
            }
        }

        /// <summary>
        /// Constructor</summary>
        /// <param name="masterCollection">Master collection edited by this context</param>
        public DomEditorContext(DomCollection masterCollection)
        {
            DomRepository repository = DomEditor.Repository;
            // The repository handlers are static and are hooked once for all contexts. Each one
            // finds the owning context through s_collectionInfo, so a collection not in that map
            // is ignored.
            if (!s_initialized)
            {
                s_initialized = true;

                repository.AttributeChanging += repository_AttributeChanging;
                repository.AttributeChanged += repository_AttributeChanged;
                repository.ValueChanging += repository_ValueChanging;
                repository.ValueChanged += repository_ValueChanged;
                repository.ChildInserting += repository_ChildInserting;
                repository.ChildInserted += repository_ChildInserted;
                repository.ChildRemoving += repository_ChildRemoving;
                repository.ChildRemoved += repository_ChildRemoved;
                repository.CollectionInserted += repository_CollectionInserted;
                repository.CollectionRemoved += repository_CollectionRemoved;
                repository.CollectionReloaded += repository_CollectionReloaded;
            }

            if (masterCollection == null)
            {
                throw new ArgumentException("masterCollection null");
            }

            // The constructor does not register the collection itself; OpenContext does. This
            // check therefore rejects only collections already held by an open context.
            if (s_collectionInfo.ContainsKey(masterCollection))
            {
                throw new ArgumentException("masterCollection is already owned by another context");
            }

            m_masterCollection = masterCollection;

            // owning repository could already been connected
            if (m_masterCollection.Repository != repository)
            {
                repository.Add(m_masterCollection);
            }

            // The main selection is created first, so it exists before the recorder is built over
            // it and starts at the head of m_recentSelections.
            Multiselection<Path<DomObject>> mainSelection = CreateSelection(MainSelectionKey);

            // recorder
            m_recorder = new LogicalCommandRecorder<Path<DomObject>>(mainSelection);
            m_recorder.CommandQueue.CommandDone += commandQueue_CommandDone;
            m_recorder.CommandQueue.CommandUndone += commandQueue_CommandUndone;
            m_recorder.CommandQueue.DirtyChanged += commandQueue_DirtyChanged;
            m_recorder.CommandBegan += recorder_CommandBegan;
            m_recorder.CommandEnding += recorder_CommandEnding;
            m_recorder.CommandCancelled += recorder_CommandCancelled;
            m_recorder.InvalidCommand += OnInvalidCommand;
        }

        /// <summary>
        /// Gets the master <see cref="DomCollection"/>
        /// being edited in this
        /// <see cref="DomEditorContext"/></summary>
        public DomCollection MasterCollection
        {
            get { return m_masterCollection; }
        }

        /// <summary>
        /// Gets the <see cref="DomCollection"/>
        /// 's other than the master collection that are owned by this
        /// <see cref="DomEditorContext"/></summary>
        public IEnumerable<DomCollection> DependentCollections
        {
            get
            {
                // A new list is built on every call, so callers get a snapshot. The master
                // collection is excluded even though it is registered to this context.
                List<DomCollection> transientCollections = new List<DomCollection>();
                foreach (System.Collections.Generic.KeyValuePair<DomCollection, CollectionInfo> kvp in s_collectionInfo)
                {
                    if (kvp.Key != m_masterCollection && kvp.Value.OwningContext == this)
                    {
                        transientCollections.Add(kvp.Key);
                    }
                }

                return transientCollections;
            }
        }

        /// <summary>
        /// Gets selectable context useful for editing
        /// <see cref="DomCollection"/>
        /// </summary>
        public Multiselection<Path<DomObject>> Selection
        {
            get { return GetSelection(MainSelectionKey); }
        }

        /// <summary>
        /// Gets or creates a selection for the given key, always returns a valid Selection</summary>
        /// <param name="key">Unique key</param>
        /// <returns>Valid <see cref="Selection"/></returns>
        public Multiselection<Path<DomObject>> GetSelection(object key)
        {
            Multiselection<Path<DomObject>> result;
            // A missing key creates a selection, so this never returns null; the new selection is
            // also appended to AllSelections.
            if (!m_allSelections.TryGetValue(key, out result))
            {
                result = CreateSelection(key);
            }

            return result;
        }

        /// <summary>
        /// Gets or creates the list of selections for each key, always returns a valid Selection for each key</summary>
        /// <param name="keys">Enumerable of unique keys</param>
        /// <returns>Enumerable of <see cref="Selection"/>s, one for each key in order specified</returns>
        public IEnumerable<Multiselection<Path<DomObject>>> GetSelections(IEnumerable<object> keys)
        {
            // This runs lazily: selections for unseen keys are created only as the result is
            // enumerated.
            foreach (object key in keys)
            {
                yield return GetSelection(key);
            }
        }

        /// <summary>
        /// Gets an enumerable of all the selections in order of most recently selected</summary>
        public IEnumerable<Multiselection<Path<DomObject>>> AllSelections
        {
            // This is the live list, reordered on every selection change; enumerating it while a
            // selection changes would throw.
            get { return m_recentSelections; }
        }

        /// <summary>
        /// Gets the key corresponding to a given selection or null if argument is not in the dictionary</summary>
        /// <param name="selection">Selection from this context</param>
        /// <returns>Key object</returns>
        public object GetSelectionKey(Multiselection<Path<DomObject>> selection)
        {
            // This is a linear scan, and null is returned for a selection created by another
            // context.
            foreach (KeyValuePair<object, Multiselection<Path<DomObject>>> kvp in m_allSelections)
            {
                if (kvp.Value == selection)
                {
                    return kvp.Key;
                }
            }

            return null;
        }

        /// <summary>
        /// Gets the <see cref="LogicalCommandRecorder{T}"/>
        /// over the 
        /// <see cref="Selection"/>
        ///  of this
        /// <see cref="DomEditorContext"/></summary>
        public LogicalCommandRecorder<Path<DomObject>> Recorder
        {
            get { return m_recorder; }
        }

        /// <summary>
        /// Gets the 
        /// <see cref="CommandQueue"/>
        ///  of this
        /// <see cref="DomEditorContext"/></summary>
        public CommandQueue CommandQueue
        {
            get { return m_recorder.CommandQueue; }
        }

        /// <summary>
        /// Gets or sets whether the master collection has been modified since the last save or load; <see cref="DomEditorContext"/>s override this to support backup, etc.</summary>
        public virtual bool Dirty
        {
            get
            {
                // While backing up, dirty means the count has moved since the backup last
                // acknowledged it. For example, LastBackupCmdCount 5 and Current 7 gives true. An
                // unregistered master collection gives false.
                if (AutoBackupService.CurrentlyBackingUp)
                {
                    CollectionInfo info;
                    return s_collectionInfo.TryGetValue(MasterCollection, out info) && info.LastBackupCmdCount != info.CommandCount.Current;
                }

                return m_recorder.CommandQueue.Dirty;
            }
            set
            {
                // ignore individual CommandCounts if AutoBackupService is enabled -- it will update when appropriate (e.g., when idle, and not mid-transaction)
                if (!AutoBackupService.CurrentlyBackingUp && m_recorder.CommandQueue.Dirty != value)
                {
                    m_recorder.CommandQueue.Dirty = value;
                    SetDirty(MasterCollection, value);
                }
            }
        }

        /// <summary>
        /// Called when <see cref="Dirty"/>
        ///  has changed</summary>
        public event EventHandler DirtyChanged;

        /// <summary>
        /// Adds the specified validator to this <see cref="DomEditorContext"/></summary>
        /// <param name="validator">Validator that will run when recording commands</param>
        public void AddValidator(DomValidator validator)
        {
            m_validators.Add(validator);
        }

        /// <summary>
        /// Gets the <see cref="DomPropertyEditingContext"/>
        /// from the given keys and manages transactions</summary>
        /// <param name="keys">Key collection e.g <see cref="MainSelectionKey"/></param>
        /// <returns><see cref="DomPropertyEditingContext"/></returns>
        public virtual DomPropertyEditingContext GetPropertyEditingContext(IEnumerable<object> keys)
        {
            // The keys are copied so the caller's enumerable is read once and the cache entry
            // cannot change afterwards. Key order matters to the cache: [A, B] and [B, A] are
            // separate entries.
            List<object> keysList = new List<object>(keys);
            DomPropertyEditingContext propertyContext = m_cachedPropertyEditingContexts.Get(keysList);
            if (propertyContext == null)
            {
                // The main selection's count is only an initial capacity.
                List<DomObject> selections = new List<DomObject>(Selection.Count);
                // Selections are visited most recently changed first, and only the first non-empty
                // one among the requested keys contributes its objects. If all are empty, an empty
                // array is passed on.
                foreach (Multiselection<Path<DomObject>> selection in m_recentSelections)
                {
                    if (keysList.Contains(GetSelectionKey(selection)))
                    {
                        if (selection.Count > 0)
                        {
                            foreach (Path<DomObject> path in selection)
                            {
                                selections.Add(path.Last);
                            }

                            break;
                        }
                    }
                }

                propertyContext = new DomPropertyEditingContext(SortSelection(selections.ToArray()), this);
                // The cache is cleared on every selection change, so entries only live while the
                // selections stay unchanged.
                m_cachedPropertyEditingContexts.Add(keysList, propertyContext);
            }

            return propertyContext;
        }

        /// <summary>
        /// Gets the <see cref="DomPropertyEditingContext"/>
        /// from 
        /// <see cref="Selection{T}"/>
        ///   and manages transactions</summary>
        /// <returns><see cref="DomPropertyEditingContext"/>; null if the selction is null</returns>
        public DomPropertyEditingContext GetPropertyEditingContext()
        {
            return GetPropertyEditingContext(new object[] { MainSelectionKey });
        }

        /// <summary>
        /// Process the default selected objects prior to returning them to the property editor.
        /// E.g., check if a collection is selected, and if so, return it, instead of its contents.</summary>
        /// <param name="defaultSelection">The array of DomObjects selected in the tree editor</param>
        /// <returns>The array of DomObjects to be selected in the property editor</returns>
        protected virtual DomObject[] SortSelection(DomObject[] defaultSelection)
        {
            return defaultSelection;
        }

        /// <summary>
        /// Gets whether there are any modifications that have not been saved</summary>
        /// <param name="collection">
        /// 
        /// <see cref="DomCollection"/>
        /// </param>
        /// <returns>True iff there are any modifications that have not been saved</returns>
        public static bool IsCollectionDirty(DomCollection collection)
        {
            CollectionInfo info;
            if (AutoBackupService.CurrentlyBackingUp)
            {
                return s_collectionInfo.TryGetValue(collection, out info) && info.CommandCount.Current != info.LastBackupCmdCount;
            }

            // Unregistered collections report false.
            CommandCount count = GetCommandCount(collection);
            return count != null && count.Dirty;
        }

        /// <summary>
        /// Sets the dirty flag on the given collection (typically the collection that was loaded) to the given value</summary>
        /// <param name="collection">Collection being saved or loaded</param>
        /// <param name="value">New dirty value</param>
        public static void SetDirty(DomCollection collection, bool value)
        {
            CollectionInfo info;
            if (AutoBackupService.CurrentlyBackingUp)
            {
                // In backup mode, setting true does nothing. Setting false stores the current
                // count as acknowledged, so the collection reads clean until the next counted
                // command.
                if (!value && s_collectionInfo.TryGetValue(collection, out info))
                {
                    info.LastBackupCmdCount = info.CommandCount.Current;
                }

                return;
            }

            CommandCount count = GetCommandCount(collection);
            if (count != null)
            {
                count.Dirty = value;
            }
        }

        /// <summary>
        /// Undoes all changes made to given collection since the last time it was saved or loaded;
        /// 
        /// See CommandCount.Revert()</summary>
        /// <param name="collection">
        /// 
        /// <see cref="DomCollection"/>
        /// </param>
        public static void Revert(DomCollection collection)
        {
            CollectionInfo info;
            // Unregistered collections are left untouched. Otherwise the revert uses the owning
            // context's queue, even if that context is not the active one.
            if (s_collectionInfo.TryGetValue(collection, out info))
            {
                info.CommandCount.Revert(info.OwningContext.Recorder.CommandQueue);
            }
        }

        /// <summary>
        /// Closes this context if it is open and takes its master collection out of the editors' repository,
        /// so a collection of the same URI can be edited again</summary>
        public virtual void Dispose()
        {
            if (s_contexts.Contains(this))
                CloseContext(this);
            if (m_masterCollection.Repository == DomEditor.Repository)
                DomEditor.Repository.Remove(m_masterCollection);
        }

        /// <summary>
        /// True if this DomEditorContext owns the given DomCollection. By default returns true iff the two are the same</summary>
        /// <param name="collection">Collection to test</param>
        /// <returns>True iff this DomEditorContext should own the given DomCollection</returns>
        protected virtual bool OwnsCollection(DomCollection collection)
        {
            // Override to claim collections added to the repository later. The first context in
            // s_contexts that claims one becomes its owner.
            return collection == m_masterCollection;
        }

        #region DomRepository changing/changed event functions

        /// <summary>
        /// Called after an <see cref="DomObject"/> has been changed</summary>
        /// <param name="sender">Sender of event</param>
        /// <param name="e"><see cref="AttributeEventArgs"/></param>
        protected virtual void OnAttributeChanged(object sender, AttributeEventArgs e)
        {
        }

        /// <summary>
        /// Called after a Dom value has been changed</summary>
        /// <param name="sender">Sender of event</param>
        /// <param name="e"><see cref="ValueEventArgs"/></param>
        protected virtual void OnValueChanged(object sender, ValueEventArgs e)
        {
        }

        /// <summary>
        /// Called after an Dom child has been inserted</summary>
        /// <param name="sender">Sender of event</param>
        /// <param name="e"><see cref="ChildEventArgs"/></param>
        protected virtual void OnChildInserted(object sender, ChildEventArgs e)
        {
        }

        /// <summary>
        /// Called after a Dom child has been removed</summary>
        /// <param name="sender">Sender of event</param>
        /// <param name="e"><see cref="ChildEventArgs"/></param>
        protected virtual void OnChildRemoved(object sender, ChildEventArgs e)
        {
        }

        /// <summary>
        /// Called after a Dom collection has been reloaded</summary>
        /// <param name="sender">Sender of event</param>
        /// <param name="e"><see cref="CollectionEventArgs"/></param>
        protected virtual void OnCollectionReloaded(object sender, CollectionEventArgs e)
        {
            // Only the master collection's reload discards the selections and the undo history; a
            // dependent collection's reload keeps them.
            if (e.NewCollection == MasterCollection)
            {
                foreach (Multiselection<Path<DomObject>> selection in m_allSelections.Values)
                {
                    selection.Clear();
                }
                m_recorder.CommandQueue.Clear();
            }
        }

        #endregion


        #region LogicalCommandRecorder event functions

        /// <summary>
        /// Called when the command has begun recording</summary>
        /// <param name="e"><see cref="EventArgs"/></param>
        protected virtual void OnCommandBegan(EventArgs e)
        {
        }

        /// <summary>
        /// Called when command is about to finish recording</summary>
        /// <param name="e"><see cref="EventArgs"/></param>
        protected virtual void OnCommandEnding(EventArgs e)
        {
        }

        /// <summary>
        /// Called when command recording was cancelled</summary>
        /// <param name="e"><see cref="EventArgs"/></param>
        protected virtual void OnCommandCancelled(EventArgs e)
        {
        }

        #endregion

        /// <summary>
        /// Called when dirty flag has changed</summary>
        /// <param name="e"><see cref="EventArgs"/></param>
        protected virtual void OnDirtyChanged(EventArgs e)
        {
            if (DirtyChanged != null)
            {
                DirtyChanged(this, e);
            }
        }

        /// <summary>
        /// Override this method if you want to handle an invalid command differently,
        /// e.g., to throw an exception, or to report the exception without rethrowing it</summary>
        /// <param name="sender">The sender of the event</param>
        /// <param name="e">The <see cref="Pridaren.Editors.Commands.InvalidCommandEventArgs"/></param>
        protected virtual void OnInvalidCommand(object sender, InvalidCommandEventArgs e)
        {
            if (e.Exception.ReportError)
            {
                // The dialog is owned by the focused control, so it shows over that window. With
                // ReportError false, the failure is not shown.
                Control currentModalWindow = User32.GetFocusedControl();
                MessageBox.Show(currentModalWindow, e.Exception.Message, Localization.Error, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void commandQueue_CommandDone(object sender, EventArgs e)
        {
            // inform owning contexts that the collections they own have been modified
            foreach (System.Collections.Generic.KeyValuePair<DomCollection, CollectionInfo> kvp in s_collectionInfo)
            {
                if (kvp.Value.OwningContext == this && kvp.Value.Modified)
                {
                    // A command counts once per owned collection, however many changes it made to
                    // it. The loop covers every owned collection, not just the master, so changes
                    // to dependent collections are counted too.
                    kvp.Value.CommandCount.Increment();
                    kvp.Value.Modified = false;
                }
            }
        }

        private void commandQueue_CommandUndone(object sender, EventArgs e)
        {
            // inform owning contexts that the collections they own have been modified
            foreach (System.Collections.Generic.KeyValuePair<DomCollection, CollectionInfo> kvp in s_collectionInfo)
            {
                if (kvp.Value.OwningContext == this && kvp.Value.Modified)
                {
                    // When the count cannot go lower, the collection is marked dirty instead, so
                    // an undo never leaves it looking unmodified.
                    if (kvp.Value.CommandCount.CanDecrement)
                    {
                        kvp.Value.CommandCount.Decrement();
                    }
                    else
                    {
                        kvp.Value.CommandCount.Dirty = true;
                    }
                    kvp.Value.Modified = false;
                }
            }
        }

        /// <summary>
        /// Handles CommandQueue.DirtyChanged by raising this context's DirtyChanged event</summary>
        /// <param name="sender">Object that sent the event</param>
        /// <param name="e">Event args</param>
        private void commandQueue_DirtyChanged(object sender, EventArgs e)
        {
            OnDirtyChanged(e);
        }

        private void recorder_CommandBegan(object sender, EventArgs e)
        {
            // Validators are notified before the subclass hook, in the order they were added.
            foreach (DomValidator validator in m_validators)
            {
                validator.Begin();
            }
            OnCommandBegan(e);
        }

        private void recorder_CommandEnding(object sender, EventArgs e)
        {
            foreach (DomValidator validator in m_validators)
            {
                validator.End();
            }
            OnCommandEnding(e);
        }

        private void recorder_CommandCancelled(object sender, EventArgs e)
        {
            foreach (DomValidator validator in m_validators)
            {
                validator.Cancel();
            }
            // Revert modified CommandCounts of collections modified by this context 
            foreach (System.Collections.Generic.KeyValuePair<DomCollection, CollectionInfo> kvp in s_collectionInfo)
            {
                // Clearing the flags without touching the counts means a cancelled command never
                // reaches the CommandCount.
                if (kvp.Value.OwningContext == this && kvp.Value.Modified)
                {
                    kvp.Value.Modified = false;
                }
            }
            OnCommandCancelled(e);
        }

        /// <summary>
        /// Static map from DomCollection to CollectionInfo. Contains the CommandCounts and owning editor of each master
        /// DomCollection and all transient collections of open DomEditors</summary>
        private static Dictionary<DomCollection, CollectionInfo> s_collectionInfo = new Dictionary<DomCollection, CollectionInfo>();

        /// <summary>
        /// Static list of all open contexts; least recently active contexts appear last</summary>
        private static List<DomEditorContext> s_contexts = new List<DomEditorContext>();

        /// <summary>
        /// Key of the main selection of each context</summary>
        public static readonly object MainSelectionKey = new object();

        /// <summary>
        /// Validators hear about a change only while the owning context's recorder is recording.
        /// </summary>
        private static void repository_AttributeChanging(object sender, AttributeEventArgs e)
        {
            CollectionInfo info;
            if (s_collectionInfo.TryGetValue(e.DomObject.Collection, out info))
            {
                DomEditorContext context = info.OwningContext;

                if (context.Recorder.IsRecording)
                {
                    foreach (DomValidator validator in context.m_validators)
                    {
                        validator.OnAttributeChanging(e);
                    }
                }
            }
        }

        private static void repository_AttributeChanged(object sender, AttributeEventArgs e)
        {
            CollectionInfo info;
            if (s_collectionInfo.TryGetValue(e.DomObject.Collection, out info))
            {
                bool noRecord = !e.Mutable;

                if (!info.Modified)
                {
                    info.Modified = noRecord;
                }

                DomEditorContext context = info.OwningContext;

                if (context.Recorder.IsRecording)
                {
                    foreach (DomValidator validator in context.m_validators)
                    {
                        validator.OnAttributeChanged(e);
                    }
                }

                if (noRecord)
                {
                    // A command is recorded only when the recorder is recording but not
                    // IsRecordingCommand; otherwise the change is only validated and passed to the
                    // hook.
                    if (context.Recorder.IsRecording && !context.Recorder.IsRecordingCommand)
                    {
                        context.Recorder.Record(new SetAttributeCommand(Localization.SetAttribute, e.DomObject, e.MetaAttribute, e.OldValue, e.NewValue));
                    }
                }

                // The subclass hook runs last, after validators and recording, and it runs whether
                // or not anything was recorded.
                context.OnAttributeChanged(sender, e);
            }
        }

        private static void repository_ValueChanging(object sender, ValueEventArgs e)
        {
            CollectionInfo info;
            if (s_collectionInfo.TryGetValue(e.DomObject.Collection, out info))
            {
                DomEditorContext context = info.OwningContext;

                if (context.Recorder.IsRecording)
                {
                    foreach (DomValidator validator in context.m_validators)
                    {
                        validator.OnValueChanging(e);
                    }
                }
            }
        }

        private static void repository_ValueChanged(object sender, ValueEventArgs e)
        {
            CollectionInfo info;
            if (s_collectionInfo.TryGetValue(e.DomObject.Collection, out info))
            {
                bool noRecord = !e.Mutable;

                if (!info.Modified)
                {
                    info.Modified = noRecord;
                }

                DomEditorContext context = info.OwningContext;

                if (context.Recorder.IsRecording)
                {
                    foreach (DomValidator validator in context.m_validators)
                    {
                        validator.OnValueChanged(e);
                    }
                }

                if (noRecord)
                {
                    if (context.Recorder.IsRecording && !context.Recorder.IsRecordingCommand)
                    {
                        context.Recorder.Record(new SetValueCommand(Localization.SetValue, e.DomObject, e.OldValue, e.NewValue));
                    }
                }

                context.OnValueChanged(sender, e);
            }
        }

        private static void repository_ChildInserting(object sender, ChildEventArgs e)
        {
            CollectionInfo info;
            if (s_collectionInfo.TryGetValue(e.Parent.Collection, out info))
            {
                DomEditorContext context = info.OwningContext;
                if (context.Recorder.IsRecording)
                {
                    foreach (DomValidator validator in context.m_validators)
                    {
                        validator.OnChildInserting(e);
                    }
                }
            }
        }

        private static void repository_ChildInserted(object sender, ChildEventArgs e)
        {
            CollectionInfo info;
            if (s_collectionInfo.TryGetValue(e.Parent.Collection, out info))
            {
                bool noRecord = !e.Mutable;

                if (!info.Modified)
                {
                    info.Modified = noRecord;
                }

                DomEditorContext context = info.OwningContext;

                if (context.Recorder.IsRecording)
                {
                    foreach (DomValidator validator in context.m_validators)
                    {
                        validator.OnChildInserted(e);
                    }
                }

                if (noRecord)
                {
                    if (context.Recorder.IsRecording && !context.Recorder.IsRecordingCommand)
                    {
                        context.Recorder.Record(new InsertChildCommand(null, e.Parent, e.MetaElement, e.Index, e.NewChild));
                    }
                }

                context.OnChildInserted(sender, e);
            }
        }

        private static void repository_ChildRemoving(object sender, ChildEventArgs e)
        {
            CollectionInfo info;
            if (s_collectionInfo.TryGetValue(e.Parent.Collection, out info))
            {
                DomEditorContext context = info.OwningContext;

                if (context.Recorder.IsRecording)
                {
                    foreach (DomValidator validator in context.m_validators)
                    {
                        validator.OnChildRemoving(e);
                    }
                }
            }
        }

        private static void repository_ChildRemoved(object sender, ChildEventArgs e)
        {
            CollectionInfo info;
            if (s_collectionInfo.TryGetValue(e.Parent.Collection, out info))
            {
                bool noRecord = !e.Mutable;

                if (!info.Modified)
                {
                    info.Modified = noRecord;
                }

                DomEditorContext context = info.OwningContext;

                if (context.Recorder.IsRecording)
                {
                    foreach (DomValidator validator in context.m_validators)
                    {
                        validator.OnChildRemoved(e);
                    }                   
                }

                if (noRecord)
                {
                    if (context.Recorder.IsRecording && !context.Recorder.IsRecordingCommand)
                    {
                        context.Recorder.Record(new RemoveChildCommand(null, e.Parent, e.MetaElement, e.Index, e.OldChild));
                    }
                }

                context.OnChildRemoved(sender, e);
            }
        }

        private static void repository_CollectionInserted(object sender, CollectionEventArgs e)
        {
            // If no open context claims the new collection, it is never registered, and every
            // repository handler ignores it.
            CollectionInfo info = new CollectionInfo();
            foreach (DomEditorContext context in s_contexts)
            {
                if (context.OwnsCollection(e.NewCollection))
                {
                    info.OwningContext = context;
                    s_collectionInfo.Add(e.NewCollection, info);
                    break;
                }
            }
        }

        private static void repository_CollectionRemoved(object sender, CollectionEventArgs e)
        {
            CollectionInfo info;
            // Collections that were never registered leave s_contexts untouched.
            if (s_collectionInfo.TryGetValue(e.OldCollection, out info))
            {
                s_collectionInfo.Remove(e.OldCollection);
                foreach (DomEditorContext context in s_contexts)
                {
                    if (context.MasterCollection == e.OldCollection)
                    {
                        // Removing from the list while it is being enumerated is allowed only
                        // because of the break right after; continuing the loop would throw
                        // InvalidOperationException.
                        s_contexts.Remove(context);
                        break;
                    }
                }
            }
        }

        private static void repository_CollectionReloaded(object sender, CollectionEventArgs e)
        {
            CollectionInfo info;
            if (s_collectionInfo.TryGetValue(e.NewCollection, out info))
            {
                // The count and flag are reset before the owner's hook runs, so the hook sees the
                // reloaded collection as clean.
                info.CommandCount.Reset();
                info.Modified = false;
                // Only the owner of the reloaded collection is notified.
                info.OwningContext.OnCollectionReloaded(sender, e);
            }
        }

        private void selection_SelectionChanged(object sender, EventArgs e)
        {
            // Cached property contexts were built from the old selection contents, so any
            // selection change drops them all.
            m_cachedPropertyEditingContexts.Clear();
            Multiselection<Path<DomObject>> selection = (Multiselection<Path<DomObject>>)sender;
            // This moves the changed selection to the front, keeping m_recentSelections ordered by
            // most recent change.
            m_recentSelections.Remove(selection);
            m_recentSelections.AddFirst(selection);
        }

        /// <summary>
        /// Gets the 
        /// <see cref="CommandCount"/>
        /// that has been modified by the given
        /// <see cref="DomCollection"/></summary>
        /// <param name="collection"><see cref="DomCollection"/></param>
        /// <returns>Valid <see cref="CommandCount"/>, or null if not found</returns>
        private static CommandCount GetCommandCount(DomCollection collection)
        {
            CollectionInfo info;
            s_collectionInfo.TryGetValue(collection, out info);

            if (info != null)
            {
                return info.CommandCount;
            }

            return null;
        }

        // CreateSelection adds to both m_allSelections and m_recentSelections, so check for an existing key before calling it
        private Multiselection<Path<DomObject>> CreateSelection(object key)
        {
            Multiselection<Path<DomObject>> selection = new Multiselection<Path<DomObject>>();
            selection.Changed += selection_SelectionChanged;

            m_allSelections.Add(key, selection);
            // A new selection goes to the end, so it ranks as least recent until it first changes.
            m_recentSelections.AddLast(selection);

            return selection;
        }

        private DomCollection m_masterCollection;
        private LogicalCommandRecorder<Path<DomObject>> m_recorder;
        /// <summary>
        /// This is shared by all contexts, so the repository handlers stay hooked after every
        /// context is closed.
        /// </summary>
        private static bool s_initialized;
        private Dictionary<object, Multiselection<Path<DomObject>>> m_allSelections = new Dictionary<object, Multiselection<Path<DomObject>>>();
        private LinkedList<Multiselection<Path<DomObject>>> m_recentSelections = new LinkedList<Multiselection<Path<DomObject>>>();
        private List<DomValidator> m_validators = new List<DomValidator>();
        /// <summary>
        /// This cache is per context and holds every key set requested since the last selection
        /// change.
        /// </summary>
        private PropertyEditingCache m_cachedPropertyEditingContexts = new PropertyEditingCache();

        /// <summary>
        /// Cache for storing recently used <see cref="DomPropertyEditingContext"/>s</summary>
        private class PropertyEditingCache
        {
            /// <summary>
            /// Gets the <see cref="DomPropertyEditingContext"/>
            ///  corresponding to the given context keys</summary>
            /// <param name="keys">Context key list</param>
            /// <returns><see cref="DomPropertyEditingContext"/>; null if not found</returns>
            public DomPropertyEditingContext Get(List<object> keys)
            {
                // Lookup is linear in the number of cached key sets.
                for (int i = 0; i < m_cache.Count; i++)
                {
                    if (KeySetsMatch(m_keys[i], keys))
                    {
                        return m_cache[i];
                    }
                }

                return null;
            }

            /// <summary>
            /// Adds the given <see cref="DomPropertyEditingContext"/>
            ///  and context key list</summary>
            /// <param name="keys">Context key list</param>
            /// <param name="context"><see cref="DomPropertyEditingContext"/></param>
            public void Add(List<object> keys, DomPropertyEditingContext context)
            {
                // The two lists stay index-aligned: entry i of m_keys belongs to entry i of
                // m_cache. Nothing is evicted except by Clear.
                m_keys.Add(keys);
                m_cache.Add(context);
            }

            /// <summary>
            /// Clears the context key list and <see cref="DomPropertyEditingContext"/>s</summary>
            public void Clear()
            {
                m_keys.Clear();
                m_cache.Clear();
            }

            /// <summary>
            /// Returns whether the two lists contain the same elements, in the same order</summary>
            /// <param name="a">A list</param>
            /// <param name="b">Another list</param>
            /// <returns>True iff the two lists contain the same elements, in the same order</returns>
            private bool KeySetsMatch(List<object> a, List<object> b)
            {
                if (a.Count != b.Count)
                {
                    return false;
                }

                for (int i = 0; i < a.Count; i++)
                {
                    // Equals on a plain object key such as MainSelectionKey is reference equality.
                    // A null key in a stored list would throw here.
                    if (!a[i].Equals(b[i]))
                    {
                        return false;
                    }
                }

                return true;
            }

            /// <summary>Lists of key sets for each <see cref="DomPropertyEditingContext"/></summary>
            private List<List<object>> m_keys = new List<List<object>>();
            /// <summary>Cache for storing recently used <see cref="DomPropertyEditingContext"/>s</summary>
            private List<DomPropertyEditingContext> m_cache = new List<DomPropertyEditingContext>();
        }

        /// <summary>
        /// Class that holds information about a <see cref="DomCollection"/>
        ///  and which is used in the static collectionInfo dictionary</summary>
        private class CollectionInfo
        {
            /// <summary>Owning <see cref="DomEditorContext"/></summary>
            public DomEditorContext OwningContext;

            /// <summary>project CommandCount maintained by context</summary>
            public CommandCount CommandCount = new CommandCount();

            /// <summary>After any attribute is recorded for a collection, the modified flag for that collection gets set to true
            /// At the time the command queue fires its CommandDone event, they get reset to false</summary>
            public bool Modified;

            /// <summary>Command count when last acknowledged by backup process. Only useful while AutoBackupService.CurrentlyBackingUp.</summary>
            public int LastBackupCmdCount;
        }
    }
}

/*
 * Presents a DOM collection as a timeline document. The constructor wraps the base Selection in an
 * event selection adaptor, reads the collection's root as an ITimeline, and then builds the
 * TimelineControl that serves as this document's Control, titled with the collection's URI. Change
 * callbacks from the base are filtered to objects in the master collection and raised again as
 * ObjectInserted, ObjectRemoved, ObjectChanged and Reloaded.
 */
using System;

using Pridaren.Dom;
using Pridaren.Dom.Editors;
using Pridaren.Editors;
using Pridaren.Editors.Models;

namespace Pridaren.Controls.Timelines
{
    public class TimelineDocument : DomDocument, ITimelineDocument
    {
        private ITimeline m_timeline;

        private DomSelectionAdaptor<IEvent> m_selection;

        private TimelineControl m_timelineControl;

        public TimelineDocument(DomCollection masterCollection, IDrawStyle drawStyle, DomDocumentEditor editor)
            : base(masterCollection,editor)
        {
            // The adaptor must exist before Reload runs, because Reload clears it; with these
            // steps swapped, Reload would use a null field.
            m_selection = new DomSelectionAdaptor<IEvent>(Selection);

            Reload();

            m_timelineControl = new TimelineControl(this, drawStyle);
            m_timelineControl.Text = masterCollection.Uri.ToString();
        }
        private void Reload()
        {
            m_timeline = this.MasterCollection.RootDomObject.CreateInterface<ITimeline>();

            // Clearing drops any selected events left over from the previous root.
            m_selection.Clear();
        }

        public override System.Windows.Forms.Control Control
        {
            get
            {
                return m_timelineControl;
            }
        }

        public TimelineControl TimelineControl
        {
            get
            {
                return m_timelineControl;
            }
        }

        public ITimeline Timeline
        {
            get
            {
                // Each get builds a new ITimeline from the current root instead of returning the
                // m_timeline field, so it always follows the root that exists now.
                return this.MasterCollection.RootDomObject.CreateInterface<ITimeline>();
            }
        }

        public Pridaren.Editors.Selection.Multiselection<IEvent> SelectedEvents
        {
            get
            {
                return m_selection;
            }
        }
        public void DoLogicalCommand(System.Threading.ThreadStart command, string name)
        {
            // Passes the command and its name on to the base document's Recorder.
            Recorder.DoLogicalCommand(command, name);
        }

        public void Select(Pridaren.Dom.IDomObjectInterface trackOrGroup)
        {
            // The path is built from the underlying DOM object and added to the base Selection,
            // which is the same selection m_selection was built over.
            Pridaren.Collections.Path<Pridaren.Dom.DomObject> pathToPin = new Pridaren.Collections.Path<DomObject>(trackOrGroup.InternalObject.GetPath());
            this.Selection.Add(pathToPin);
        }

        #region Document Changed Events

        public event System.EventHandler<ItemInsertedEventArgs<Pridaren.Dom.DomObject>> ObjectInserted;

        public event System.EventHandler<ItemRemovedEventArgs<Pridaren.Dom.DomObject>> ObjectRemoved;

        public event System.EventHandler<ItemChangedEventArgs<Pridaren.Dom.DomObject>> ObjectChanged;

        public event System.EventHandler Reloaded;

        protected override void OnAttributeChanged(object sender, Pridaren.Dom.AttributeEventArgs e)
        {
            // Changes to objects in any other collection are ignored. Attribute changes and value
            // changes both end up as ObjectChanged.
            if (e.DomObject.Collection == this.MasterCollection)
            {
                DomObjectChanged(e.DomObject);
            }
        }

        protected override void OnValueChanged(object sender, Pridaren.Dom.ValueEventArgs e)
        {
            if (e.DomObject.Collection == this.MasterCollection)
            {
                DomObjectChanged(e.DomObject);
            }
        }

        protected override void OnChildInserted(object sender, Pridaren.Dom.ChildEventArgs e)
        {
            if (e.Parent.Collection == this.MasterCollection)
            {
                // Copying the delegate to a local keeps a handler that unsubscribes between the
                // null check and the call from causing a null invocation.
                var handler = this.ObjectInserted;

                if (handler != null)
                {
                    // The index is passed as -1, and the new child fills both item arguments.
                    handler(this, new ItemInsertedEventArgs<DomObject>(-1, e.NewChild, e.NewChild));
                }
            }
        }

        protected override void OnChildRemoved(object sender, Pridaren.Dom.ChildEventArgs e)
        {
            if (e.Parent.Collection == this.MasterCollection)
            {
                var handler = this.ObjectRemoved;

                if (handler != null)
                {
                    handler(this, new ItemRemovedEventArgs<DomObject>(-1, e.OldChild, e.OldChild));
                }
            }
        }

        protected override void OnCollectionReloaded(object sender, Pridaren.Dom.CollectionEventArgs e)
        {
            // Reload runs before Reloaded fires, so listeners find the re-read timeline and an
            // empty selection.
            if (e.OldCollection == this.MasterCollection)
            {
                Reload();

                var handler = this.Reloaded;

                if (handler != null)
                {
                    handler(this, e);
                }
            }
        }
        #endregion

        private void DomObjectChanged(Pridaren.Dom.DomObject domObject)
        {
            var handler = this.ObjectChanged;

            if (handler != null)
            {
                // This uses the same -1 index and the same object for both item arguments as the
                // insert and remove events.
                handler(this, new ItemChangedEventArgs<DomObject>(-1, domObject, domObject));
            }
        }
    }
}

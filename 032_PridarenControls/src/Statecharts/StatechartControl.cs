/*
 * Shows a statechart document and turns mouse gestures into edits: moving and re-parenting states,
 * resizing states, dragging statechart dividers, and creating, re-routing or deleting transitions.
 * Mouse down picks the object under the pointer through the renderer and enters one drag mode.
 * Mouse move updates live positions, sizes or a temporary DragTransition preview. Mouse up
 * restores the values from before the drag and reapplies the final ones inside the document's
 * DoLogicalCommand, so each gesture runs as one named command. Document, selection and renderer
 * events cancel hovering, flag layout and repaint, while a timer raises hover events once the
 * pointer settles on a new object.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Threading;
using System.Windows.Forms;

using Sce.Atf;
using Sce.Atf.Controls;
using Pridaren.Editors;
using Pridaren.Editors.Models;
using Pridaren.Editors.Selection;

namespace Pridaren.Controls.Statecharts
{
    /// <summary>
    /// Graph control that displays statechart objects: statecharts, states and transitions </summary>
    public class StatechartControl : GraphControl
    {
        /// <summary>
        /// The renderer and the hover timer are set up before the document is assigned, because the
        /// StatechartDocument setter subscribes handlers that use both and then calls Reload.
        /// </summary>
        public StatechartControl(IStatechartDocument statechartDocument, StatechartRenderer renderer)
        {
            m_renderer = renderer;
            m_renderer.Changed += renderer_Changed;

            m_hoverTimer = new System.Windows.Forms.Timer();
            // The pointer must rest on a newly hovered object for 500 ms before hoverTimer_Tick
            // raises a hover event.
            m_hoverTimer.Interval = 500;
            m_hoverTimer.Tick += hoverTimer_Tick;

            //initialize styles for double-buffering
            SetStyle(ControlStyles.DoubleBuffer, true);
            SetStyle(ControlStyles.UserPaint, true);
            SetStyle(ControlStyles.AllPaintingInWmPaint, true);
            BackColor = Color.WhiteSmoke;

            // Upper limit on Zoom, which the mouse wheel handler multiplies.
            MaxZoom = 1.3333f;

            StatechartDocument = statechartDocument;
        }
        
        /// <summary>
        /// Clean up any resources being used.</summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Assigning null detaches the handlers from the real document, but the setter then
                // attaches to a fresh EmptyStatechart and its shared selection. The next line
                // removes that selection handler. EndHover raises StopHover if a hover is showing
                // and stops the timer before it is disposed.
                StatechartDocument = null;
                m_selection.Changed -= selection_SelectionChanged;
                m_renderer.Changed -= renderer_Changed;
                EndHover();
                m_hoverTimer.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Gets statechart renderer used by this control</summary>
        public StatechartRenderer Renderer
        {
            get { return m_renderer; }
        }

        /// <summary>
        /// Gets or sets statechart document used by this control</summary>
        public IStatechartDocument StatechartDocument
        {
            get { return m_statechartDocument; }
            set
            {
                // Handlers are removed from the old document and its selection first, so its
                // events no longer reach this control once it is replaced.
                if (m_statechartDocument != null)
                {
                    m_statechartDocument.ObjectInserted -= statechart_ObjectInserted;
                    m_statechartDocument.ObjectRemoved -= statechart_ObjectRemoved;
                    m_statechartDocument.ObjectChanged -= statechart_ObjectChanged;
                    m_statechartDocument.Reloaded -= statechart_Reloaded;
                    m_selection.Changed -= selection_SelectionChanged;
                }

                // Null is replaced by an EmptyStatechart, so Root, Selection and the events used
                // elsewhere never need null checks. Dropping is turned off because the
                // placeholder's ReparentStates does nothing.
                if (value == null)
                {
                    value = new EmptyStatechart();
                    this.AllowDrop = false;
                }
                else
                {
                    this.AllowDrop = true;
                }

                m_statechartDocument = value;

                m_statechartDocument.ObjectInserted += statechart_ObjectInserted;
                m_statechartDocument.ObjectRemoved += statechart_ObjectRemoved;
                m_statechartDocument.ObjectChanged += statechart_ObjectChanged;
                m_statechartDocument.Reloaded += statechart_Reloaded;

                // The selection belongs to the document, so replacing the document also replaces
                // the selection this control edits and draws.
                m_selection = m_statechartDocument.Selection;
                m_selection.Changed += selection_SelectionChanged;

                // Reload resets the pan and flags a layout, which OnPaint performs on the next
                // paint.
                Reload();
            }
        }

        /// <summary>
        /// Gets picked state, or null if no state picked</summary>
        public IStateBase PickedState
        {
            // m_hitRecord holds the result of the last Pick call, so these properties reflect the
            // last pick and not necessarily the current pointer position.
            get { return m_hitRecord.HitObject as IStateBase; }
        }

        /// <summary>
        /// Gets picked transition, or null if no transition picked</summary>
        public ITransition PickedTransition
        {
            get { return m_hitRecord.HitObject as ITransition; }
        }

        /// <summary>
        /// Gets picked statechart, or null if no statechart picked</summary>
        public IStatechart PickedStatechart
        {
            get { return m_hitRecord.HitObject as IStatechart; }
        }

        /// <summary>
        /// Gets or sets margin</summary>
        public int Margin
        {
            get { return m_margin; }
            set
            {
                // Repaints only when the value actually changes.
                if (m_margin != value)
                {
                    m_margin = value;
                    Invalidate();
                }
            }
        }

        /// <summary>
        /// Event that gets raised when transition is picked</summary>
        public event EventHandler TransitionPicked;

        /// <summary>
        /// Event that gets raised when mouse hovers over a state</summary>
        public event EventHandler<HoverEventArgs<IStateBase,object>> StateHover;

        /// <summary>
        /// Event that gets raised when mouse hovers over a transition</summary>
        public event EventHandler<HoverEventArgs<ITransition,object>> TransitionHover;

        /// <summary>
        /// Event that gets raised when mouse stops hovering</summary>
        public event EventHandler StopHover;

        /// <summary>
        /// Centers the specified set of states within the control</summary>
        /// <param name="states">List of states</param>
        public void Center(IList<IStateBase> states)
        {
            Center(states, new Point(Width / 2, Height / 2));
        }

        /// <summary>
        /// Centers the specified set of states on a client point</summary>
        /// <param name="states">List of states</param>
        /// <param name="clientPoint">Point in client space about which to center</param>
        public void Center(IList<IStateBase> states, Point clientPoint)
        {
            // The client point is mapped into world space by inverting the view transform. The
            // centre of the states' world bounds is then moved onto it. Example: bounds
            // (100,100,200,50) have centre (200,125); if the point maps to (300,300), every
            // state's TopLeft moves by (100,175). Unlike the private Offset helper, only the
            // listed states' TopLeft is changed, not states nested inside them.
            clientPoint = GdiUtil.InverseTransform(Transform, clientPoint);
            Rectangle bounds = m_renderer.GetBounds(states);
            Point center = new Point(bounds.X + bounds.Width / 2, bounds.Y + bounds.Height / 2);
            Point offset = new Point(clientPoint.X - center.X, clientPoint.Y - center.Y);

            foreach (IStateBase state in states)
                state.TopLeft = new Point(state.TopLeft.X + offset.X, state.TopLeft.Y + offset.Y);
        }

        /// <summary>
        /// Gets the bounds of the specified state in client space</summary>
        /// <param name="state">State</param>
        /// <returns>Bounds of state in client space</returns>
        public Rectangle GetBounds(IStateBase state)
        {
            // The renderer reports bounds in world space; Transform converts them to client
            // pixels.
            Rectangle r = m_renderer.GetBounds(state);
            return GdiUtil.Transform(Transform, r);
        }

        /// <summary>
        /// Gets the bounds of the specified set of states in client space</summary>
        /// <param name="states">Iterator of states</param>
        /// <returns>Bounds of state in client space</returns>
        public Rectangle GetBounds(ICollection<IStateBase> states)
        {
            Rectangle r = m_renderer.GetBounds(states);
            return GdiUtil.Transform(Transform, r);
        }

        /// <summary>
        /// Frames the selection in the control</summary>
        public void FrameSelection()
        {
            // Only the IStateBase items of the selection are framed; selected transitions are
            // ignored, and an empty result frames nothing.
            Frame(m_selection.GetSnapshot<IStateBase>());
        }

        /// <summary>
        /// Frames the specified state(s) in the control</summary>
        /// <param name="state">State to frame</param>
        public void Frame(IStateBase state)
        {
            Rectangle r = GetBounds(state);
            Frame(r);
        }

        /// <summary>
        /// Frames all of the states in the control</summary>
        /// <param name="states">List of states</param>
        public void Frame(IList<IStateBase> states)
        {
            if (states.Count > 0)
            {
                Rectangle r = GetBounds(states);
                Frame(r);
            }
        }

        /// <summary>
        /// Ensures that the states for the current selection are visible in the control
        /// (scrolls control if necessary)</summary>
        public void EnsureVisibleSelection()
        {
            EnsureVisible(m_selection.GetSnapshot<IStateBase>());
        }

        /// <summary>
        /// Ensures that the states in the specified collection are visible in the control
        /// (scrolls control if necessary)</summary>
        /// <param name="states">List of states</param>
        public void EnsureVisible(ICollection<IStateBase> states)
        {
            if (states.Count > 0)
            {
                Rectangle bounds = GetBounds(states);
                EnsureVisible(bounds);
            }
        }

        /// <summary>
        /// Drops the states so the top left corner of the selection is at the drag point, and
        /// re-parents states to the statechart under the drop point</summary>
        /// <param name="states">Selected list of states to drop</param>
        /// <param name="dropPoint">Drop point in client coordinates</param>
        public void DropStates(ICollection<IStateBase> states, Point dropPoint)
        {
            // The default Point is (0,0), so states are re-parented where they already are, with
            // no extra shift.
            DropStates(states, dropPoint, new Point());
        }

        /// <summary>
        /// Raises the TransitionPicked event</summary>
        /// <param name="eventArgs">Event argument containing event data</param>
        protected virtual void OnTransitionPicked(EventArgs eventArgs)
        {
            // Copying the delegate to a local keeps the null check and the call on the same
            // delegate even if handlers change in between.
            var handler = TransitionPicked;
            if (handler != null) handler(this, EventArgs.Empty);
        }

        /// <summary>
        /// Raises the StateHover event</summary>
        /// <param name="e">Event argument containing event data</param>
        protected virtual void OnStateHover(HoverEventArgs<IStateBase, object> e)
        {
            var handler = StateHover;
            if (handler != null) handler(this, e);
        }

        /// <summary>
        /// Raises the TransitionHover event</summary>
        /// <param name="e">Event argument containing event data</param>
        protected virtual void OnTransitionHover(HoverEventArgs<ITransition,object> e)
        {
            var handler = TransitionHover;
            if (handler != null) handler(this, e);
        }

        /// <summary>
        /// Raises the StopHover event</summary>
        /// <param name="e">Event argument containing event data</param>
        protected virtual void OnStopHover(EventArgs e)
        {
            if (StopHover != null)
                StopHover(this, e);
        }

        /// <summary>
        /// Raises the MouseDown event</summary>
        /// <param name="e">Event argument containing event data</param>
        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);

            // The control takes focus on any click, and a pending or showing hover is ended before
            // picking.
            Focus();
            EndHover();

            Keys modKeys = ModifierKeys;

            // Alt turns the press into navigation only: Alt+left pans, Alt+right zooms, and any
            // other button with Alt does nothing. No picking or selection happens in these cases.
            if ((modKeys & Keys.Alt) != 0)
            {
                if (e.Button == MouseButtons.Left)
                {
                    base.IsPanning = true;
                    return;
                }

                if (e.Button == MouseButtons.Right)
                {
                    base.IsZooming = true;
                    return;
                }

                return;
            }

            // Picking uses the mouse-down point; the transition event below is raised whatever
            // button was pressed.
            Pick(FirstPoint);

            if (PickedTransition != null)
                OnTransitionPicked(EventArgs.Empty);

            if (e.Button == MouseButtons.Left)
            {
                IStateBase state = PickedState;
                ITransition transition = PickedTransition;

                // The renderer draws the loose end of a transition preview at this world-space
                // point.
                Point dragPoint = GdiUtil.InverseTransform(Transform, FirstPoint);

                switch (m_hitRecord.Type)
                {
                    // Dragging either end of an existing transition edits a copy in
                    // m_dragTransition while the original stays unchanged until mouse up. The
                    // renderer gets both to draw the preview, and m_isDraggingSource decides which
                    // end OnMouseMove rewrites.
                    case HitType.TransitionSource:
                        m_dragTransition = new DragTransition(transition);
                        m_isDraggingSource = true;
                        m_renderer.OriginalTransition = transition;
                        m_renderer.DragTransition = m_dragTransition;
                        m_renderer.DragPoint = dragPoint;
                        Cursor = Cursors.UpArrow;
                        break;

                    case HitType.TransitionDestination:
                        m_dragTransition = new DragTransition(transition);
                        m_isDraggingSource = false;
                        m_renderer.OriginalTransition = transition;
                        m_renderer.DragTransition = m_dragTransition;
                        m_renderer.DragPoint = dragPoint;
                        Cursor = Cursors.UpArrow;
                        break;

                    case HitType.Transition:
                        KeysUtil.Select(m_selection, transition, modKeys);
                        break;

                    // Pressing on a state's border starts a new transition leaving that state at
                    // that border position. OriginalTransition is left null, which OnMouseUp
                    // treats as the create case, and m_isDraggingSource stays false so the
                    // destination end follows the pointer.
                    case HitType.StateBorder:
                        m_dragTransition = new DragTransition(state, m_hitRecord.BorderPosition);
                        m_renderer.DragTransition = m_dragTransition;
                        m_renderer.DragPoint = dragPoint;
                        Cursor = Cursors.UpArrow;
                        break;

                    case HitType.StateBottomLeft:
                        // The size at mouse down is kept so OnMouseMove can add the scaled drag
                        // delta to it and OnMouseUp can restore it before recording the command.
                        m_dragSize = state.Size;
                        m_isSizingState = true;
                        Cursor = Cursors.SizeAll;
                        break;

                    case HitType.Divider:
                        // The divider's starting size is kept for the same restore-and-reapply
                        // sequence used for state sizing.
                        m_dividerStatechart = PickedStatechart;
                        m_dividerSize = m_dividerStatechart.Size;
                        m_isDraggingDivider = true;
                        Cursor = Cursors.VSplit;
                        break;

                    case HitType.State:
                        // A plain click on a state that is already selected is passed on with
                        // Shift instead of no modifier, so KeysUtil.Select applies its Shift
                        // handling rather than its plain-click handling. BeginStateDrag then
                        // records the positions of the resulting selection.
                        if (modKeys == Keys.None && m_selection.Contains(state))
                            modKeys = Keys.Shift;

                        KeysUtil.Select(m_selection, state, modKeys);

                        BeginStateDrag();
                        break;

                    case HitType.Statechart:
                        // A press on the empty area of a statechart starts rubber-band selection,
                        // which OnMouseUp completes.
                        base.IsMultiSelecting = true;
                        break;
                }

                return;
            }

            // Reached only for non-Alt presses with a button other than left; a hit state then
            // becomes the only selected item.
            if (PickedState!=null)
                m_selection.Set(PickedState);
        }

        /// <summary>
        /// Raises the MouseMove event</summary>
        /// <param name="e">Event argument containing event data</param>
        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);

            // Nothing moves until the drag passes GraphControl's threshold. After that, one mode
            // handles the move, checked in order: selection drag, state sizing, divider drag, then
            // transition drag.
            if (base.DragOverThreshold)
            {
                if (m_isDraggingSelection)
                {
                    IStateBase dropState = PickState(DragPoint);
                    // While a selection is dragged, PickState ignores selected states, so the hand
                    // cursor appears only over another state that could become the new parent.
                    Cursor = dropState != null ? Cursors.Hand : Cursors.Arrow;
                    OffsetSelection();
                    Refresh();
                    return;
                }

                if (m_isSizingState)
                {
                    // DragDelta is in client pixels and is divided by Zoom to get world units;
                    // negative results are clamped to zero. Example at zoom 1.5 with a start size
                    // of 100x60 and delta (30,-120): width 100+20=120, height 60-80=-20, which is
                    // clamped to 0.
                    int width = m_dragSize.Width + (int)(DragDelta.X / Zoom);
                    int height = m_dragSize.Height + (int)(DragDelta.Y / Zoom);
                    var size = new Size(Math.Max(0, width), Math.Max(0, height));
                    PickedState.Size = size;
                    Refresh();
                    return;
                }

                if (m_isDraggingDivider)
                {
                    // The divider's new size is its starting size plus the horizontal drag
                    // distance, scaled to world units and truncated to an int.
                    PickedStatechart.Size = m_dividerSize + (int)(DragDelta.X / Zoom);
                    Refresh();
                    return;
                }

                if (m_renderer.IsDraggingTransition)
                {
                    // The renderer gets the pointer in world coordinates to draw the loose end.
                    // Pick is given the client-space DragPoint and converts it itself.
                    m_renderer.DragPoint = GdiUtil.InverseTransform(Transform, new Point(e.X, e.Y));

                    Pick(DragPoint);

                    IStateBase state = null;
                    float position = 0;

                    // The end snaps to a state border, or to the state and position of an existing
                    // transition end under the pointer, so several transitions can share one
                    // attachment point.
                    if (m_hitRecord.Type == HitType.StateBorder)
                    {
                        state = PickedState;
                        position = m_hitRecord.BorderPosition;
                    }
                    else if (m_hitRecord.Type == HitType.TransitionDestination)
                    {
                        state = PickedTransition.ToState;
                        position = PickedTransition.ToPosition;
                    }
                    else if (m_hitRecord.Type == HitType.TransitionSource)
                    {
                        state = PickedTransition.FromState;
                        position = PickedTransition.FromPosition;
                    }

                    if (state != null)
                    {
                        // Only the end that is being dragged is rewritten; the other end keeps
                        // what it had at mouse down.
                        if (m_isDraggingSource)
                        {
                            m_dragTransition.FromState = state;
                            m_dragTransition.FromPosition = position;
                        }
                        else
                        {
                            m_dragTransition.ToState = state;
                            m_dragTransition.ToPosition = position;
                        }

                        Cursor = Cursors.UpArrow;
                    }
                    else
                    {
                        // With no target under the pointer, the dragged end is detached (null
                        // state, position 0) and the No cursor shows that releasing here would not
                        // connect.
                        if (m_isDraggingSource)
                        {
                            m_dragTransition.FromState = null;
                            m_dragTransition.FromPosition = 0;
                        }
                        else
                        {
                            m_dragTransition.ToState = null;
                            m_dragTransition.ToPosition = 0;
                        }

                        Cursor = Cursors.No;
                    }

                    Invalidate();
                }

                return;
            }
            
            //hover

            if (e.Button == MouseButtons.None)
            {
                Pick(CurrentPoint);
                m_hoverState = PickedState;
                m_hoverTransition = PickedTransition;

                if (m_hitRecord.Type == HitType.StateBorder ||
                    m_hitRecord.Type == HitType.TransitionDestination ||
                    m_hitRecord.Type == HitType.TransitionSource)
                {
                    Cursor = Cursors.UpArrow;
                }
                else if (m_hitRecord.Type == HitType.Divider)
                {
                    Cursor = Cursors.VSplit;
                }
                else if (m_hitRecord.Type == HitType.StateBottomLeft)
                {
                    Cursor = Cursors.SizeAll;
                }
                else
                {
                    Cursor = Cursors.Arrow;
                }

                // A state under the pointer takes precedence over a transition.
                object hoverObject = m_hoverState;
                if (m_hoverState == null && m_hoverTransition != m_dragTransition)
                    hoverObject = m_hoverTransition;

                // The timer is started only when the hovered object changes, and hoverTimer_Tick
                // stops it again, so each new object raises at most one hover event. Moving off
                // everything also starts it, and the tick then only ends the previous hover.
                if (hoverObject != m_hoverObject)
                {
                    m_hoverObject = hoverObject;
                    m_hoverTimer.Start();
                }
            }
        }

        /// <summary>
        /// Raises the MouseUp event</summary>
        /// <param name="e">Event argument containing event data</param>
        protected override void OnMouseUp(MouseEventArgs e)
        {
            // Rubber-band selection tests only the states directly in Root.States, not nested
            // ones, comparing their client-space bounds with the selection rectangle. The changes
            // are grouped between BeginUpdate and EndUpdate, and the finally block makes sure
            // EndUpdate runs even if a step throws.
            if (IsMultiSelecting)
            {
                try
                {
                    Keys modKeys = ModifierKeys;

                    SelectModeUtils.BeginUpdate(m_selection, modKeys);

                    Rectangle selectionRect = SelectionRect;

                    using (Graphics g = CreateGraphics())
                    {
                        g.Transform = Transform;

                        foreach (IStateBase state in m_statechartDocument.Root.States)
                        {
                            Rectangle bounds = m_renderer.GetBounds(state);
                            bounds = GdiUtil.Transform(g.Transform, bounds);

                            if (bounds.IntersectsWith(selectionRect))
                            {
                                SelectModeUtils.Extend(m_selection, state, modKeys);
                            }
                        }
                    }
                }
                finally
                {
                    m_selection.EndUpdate();
                }

                Invalidate();
            }
            else if (e.Button == MouseButtons.Left)
            {
                if (DragOverThreshold)
                {
                    IStateBase[] states = m_selection.GetSnapshot<IStateBase>();

                    // The live drag has already moved the states. Here they are moved back by the
                    // distance the first state travelled, and DropStates reapplies that offset
                    // inside DoLogicalCommand, so the move and the re-parenting form one command.
                    // Example: the first state started at (40,40) and is now at (90,70), giving
                    // dragOffset (50,30). Index 0 lines up because BeginStateDrag filled
                    // m_dragStatePositions from a snapshot of the same selection.
                    if (m_isDraggingSelection && states.Length > 0)
                    {
                        Point dragOffset = states[0].TopLeft;
                        dragOffset.X -= m_dragStatePositions[0].X;
                        dragOffset.Y -= m_dragStatePositions[0].Y;

                        foreach (IStateBase state in states)
                            Offset(state, new Point(-dragOffset.X, -dragOffset.Y));

                        m_statechartDocument.DoLogicalCommand(() =>
                        {
                            DropStates(states, DragPoint, dragOffset);
                        }, Localization.DragStates);
                    }
                    else if (m_isSizingState)
                    {
                        // Same restore-then-reapply sequence: the live size is saved, the original
                        // size is put back, and the command sets the new size and re-lays out the
                        // tree. m_needsLayout also asks the next paint to lay out again.
                        IStateBase state = PickedState;
                        Size newSize = state.Size;
                        state.Size = m_dragSize;

                        m_statechartDocument.DoLogicalCommand(() =>
                        {
                            state.Size = newSize;

                            using (Graphics g = CreateGraphics())
                                m_renderer.Layout(m_statechartDocument.Root, g);
                        }, Localization.ResizeState);

                        m_needsLayout = true;
                    }
                    else if (m_isDraggingDivider)
                    {
                        // Same restore-then-reapply sequence for a divider: the command sets the
                        // new size and re-lays out the tree.
                        var statechart = PickedStatechart;
                        int newSize = statechart.Size;
                        statechart.Size = m_dividerSize;

                        m_statechartDocument.DoLogicalCommand(() =>
                        {
                            statechart.Size = newSize;

                            using (Graphics g = CreateGraphics())
                                m_renderer.Layout(m_statechartDocument.Root, g);
                        }, Localization.ResizeStatechart);
                    }
                    else if (m_renderer.IsDraggingTransition)
                    {
                        // A command is recorded only for a new transition (no original) or when
                        // either end moved to a different state or position. A drag that ends
                        // where it began records nothing.
                        if (m_renderer.OriginalTransition == null ||
                            m_renderer.OriginalTransition.ToState != m_renderer.DragTransition.ToState ||
                            m_renderer.OriginalTransition.ToPosition != m_renderer.DragTransition.ToPosition ||
                            m_renderer.OriginalTransition.FromState != m_renderer.DragTransition.FromState ||
                            m_renderer.OriginalTransition.FromPosition != m_renderer.DragTransition.FromPosition)
                        {
                            m_statechartDocument.DoLogicalCommand(() =>
                            {
                                // The release point is picked again to decide whether the drag
                                // ended on a connectable target: a state border or an existing
                                // transition end.
                                Pick(DragPoint);

                                bool valid = m_hitRecord.Type == HitType.StateBorder ||
                                    m_hitRecord.Type == HitType.TransitionDestination ||
                                    m_hitRecord.Type == HitType.TransitionSource;

                                ITransition transition = m_renderer.OriginalTransition;

                                if (transition != null)
                                {
                                    if (valid)
                                    {
                                        if (m_isDraggingSource)
                                        {
                                            transition.FromState = m_dragTransition.FromState;
                                            transition.FromPosition = m_dragTransition.FromPosition;
                                        }
                                        else
                                        {
                                            transition.ToState = m_dragTransition.ToState;
                                            transition.ToPosition = m_dragTransition.ToPosition;
                                        }
                                    }
                                    else
                                    {
                                        // Releasing an end of an existing transition away from any
                                        // target removes that transition from its source state's
                                        // outgoing list.
                                        transition.FromState.OutgoingTransitions.Remove(transition);
                                    }
                                }
                                else if (valid)
                                {
                                    // A new transition is created only when the release lands on a
                                    // valid target. It is added to the source state's outgoing
                                    // transitions and becomes the selection; releasing over
                                    // nothing creates nothing.
                                    transition = m_statechartDocument.Root.CreateTransition();
                                    transition.FromState = m_dragTransition.FromState;
                                    transition.FromPosition = m_dragTransition.FromPosition;
                                    transition.ToState = m_dragTransition.ToState;
                                    transition.ToPosition = m_dragTransition.ToPosition;
                                    transition.FromState.OutgoingTransitions.Add(transition);
                                    m_selection.Set(transition);
                                }
                            }, Localization.DragConnection);
                        }
                    }
                }

                Invalidate();
            }

            // Every drag field is reset after any button release, including rubber-band selection,
            // so no mode carries over to the next press. The base handler runs last.
            m_renderer.OriginalTransition = null;
            m_renderer.DragTransition = null;
            m_isDraggingSelection = false;
            m_dragStatePositions = null;
            m_isDraggingSource = false;
            m_isDraggingDivider = false;
            m_dragTransition = null;
            m_isSizingState = false;
            Cursor = Cursors.Arrow;

            base.OnMouseUp(e);
        }

        /// <summary>
        /// Raises the MouseLeave event</summary>
        /// <param name="e">Event argument containing event data</param>
        protected override void OnMouseLeave(EventArgs e)
        {
            // Leaving the control drops the transition preview the renderer draws; the other drag
            // fields are left for OnMouseUp to reset.
            EndHover();
            m_renderer.OriginalTransition = null;
            m_renderer.DragTransition = null;
            base.OnMouseLeave(e);
        }

        /// <summary>
        /// Raises the MouseWheel event</summary>
        /// <param name="e">Event argument containing event data</param>
        protected override void OnMouseWheel(MouseEventArgs e)
        {
            Invalidate();

            // Zoom about mouse position
            var xy = new PointF(
                (e.X - Pan.X) / Zoom,
                (e.Y - Pan.Y) / Zoom);

            // Each 120-unit wheel notch multiplies Zoom by 1.1. Pan is then chosen so that the
            // world point computed before the zoom maps back under the mouse. Example: mouse x
            // 200, Pan.X 50, Zoom 1 gives world x 150; after one notch Zoom is 1.1 and Pan.X = 200
            // - 150*1.1 = 35.
            Zoom *= 1f + e.Delta / 1200f;

            Pan = new Point(
                (int)(e.X - xy.X * Zoom),
                (int)(e.Y - xy.Y * Zoom));

            base.OnMouseWheel(e);
        }

        /// <summary>
        /// Raises the AutoPan event</summary>
        protected override void OnAutoPan()
        {
            // While states are dragged, each auto-pan step re-offsets them from their start
            // positions, so they stay under the pointer as the view moves.
            if (m_isDraggingSelection)
            {
                OffsetSelection();
                Invalidate();
            }
        }

        /// <summary>
        /// Raises the GraphControl.Paint event</summary>
        /// <param name="e">PaintEventArgs for event</param>
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);

            // Layout is deferred to painting and skipped while dragging, so the layout does not
            // rearrange states under the pointer. A pending layout runs at a later paint once the
            // drag is over.
            if (m_needsLayout && !IsDragging)
                DoLayout();

            Matrix t = Transform;
            
            //draw axis
            Rectangle clientRect = ClientRectangle;
            // The grid is drawn over the visible area in world space, one line every 32 world
            // units.
            Rectangle axis = GdiUtil.InverseTransform(t, clientRect);
            ChartUtil.DrawHorizontalGrid(t, axis, 32, Color.Gainsboro, e.Graphics);
            ChartUtil.DrawVerticalGrid(t, axis, 32, Color.Gainsboro, e.Graphics);

            e.Graphics.Transform = t;

            // The clip rectangle arrives in client pixels and is converted to world space, because
            // the world transform is now set on the Graphics.
            Rectangle clipRect = GdiUtil.InverseTransform(e.Graphics.Transform, e.ClipRectangle);
            e.Graphics.SetClip(clipRect);
            e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;
            e.Graphics.InterpolationMode = InterpolationMode.HighQualityBicubic;

            // The drag transition is passed in so the preview is drawn along with the document.
            m_renderer.Draw(m_statechartDocument.Root, e.Graphics, m_selection, m_dragTransition);
        }

        private void statechart_ObjectInserted(object sender, ItemInsertedEventArgs<IStatechartObject> e)
        {
            // Any document change ends a hover, since the hovered object may have changed or gone
            // away.
            EndHover();
            // This assignment adds to m_needsLayout rather than replacing it. Inserting a
            // transition keeps a pending layout request.
            m_needsLayout |= e.Item is IStateBase || e.Item is IStatechart;
            Invalidate();
        }

        private void statechart_ObjectRemoved(object sender, ItemRemovedEventArgs<IStatechartObject> e)
        {
            // Removals and property changes only repaint; they do not request a new layout.
            EndHover();
            Invalidate();
        }

        private void statechart_ObjectChanged(object sender, Pridaren.Editors.Models.ItemChangedEventArgs<IStatechartObject> e)
        {
            EndHover();
            Invalidate();
        }

        private void statechart_Reloaded(object sender, EventArgs e)
        {
            EndHover();
            Reload();
        }

        private void selection_SelectionChanged(object sender, EventArgs e)
        {
            EndHover();
            Invalidate();
        }

        /// <summary>
        /// A renderer change may alter how objects are sized and placed, so a full layout is
        /// requested.
        /// </summary>
        private void renderer_Changed(object sender, EventArgs e)
        {
            EndHover();
            m_needsLayout = true;
            Invalidate();
        }

        private void hoverTimer_Tick(object sender, EventArgs e)
        {
            // EndHover stops the timer, making each start produce a single tick, and ends a hover
            // that is still showing before a new one begins. m_startHover records that StopHover
            // must be raised later.
            EndHover();

            if (m_hoverObject != null)
            {
                m_startHover = true;

                if (m_hoverObject is IStateBase)
                    OnStateHover(new HoverEventArgs<IStateBase,object>(m_hoverState, null));
                else
                    OnTransitionHover(new HoverEventArgs<ITransition,object>(m_hoverTransition, null));
            }
        }

        private void Pick(Point p)
        {
            // Converts the client point to world space and stores the hit in m_hitRecord, which
            // the Picked properties and the mouse handlers read.
            Matrix t = Transform;
            p = GdiUtil.InverseTransform(t, p);
            m_hitRecord = m_renderer.Pick(m_statechartDocument.Root, p);
        }

        /// <summary>
        /// Picks the state at the specified point; may return state that should be in statechart or
        /// dragged (and placed as child of another state.</summary>
        /// <param name="p">Pick point in client space</param>
        /// <returns>Picked state, or null if none picked</returns>
        private IStateBase PickState(Point p)
        {
            // Returns the first state the renderer reports at the point. While a selection is
            // dragged, selected states are skipped, so a dragged state cannot become its own drop
            // target.
            Matrix t = Transform;
            
            p = GdiUtil.InverseTransform(t, p);

            IEnumerable<IStateBase> states = m_renderer.PickStates(m_statechartDocument.Root, p);

            IStateBase dropState = null;

            foreach (IStateBase s in states)
            {
                if (!m_isDraggingSelection)
                {
                    dropState = s;
                    break;
                }
                else
                {
                    if (!m_selection.Contains(s))
                    {
                        dropState = s;
                        break;
                    }
                }
            }

            return dropState;
        }

        private void OffsetSelection()
        {
            // New positions come from each state's start position plus the total pointer
            // displacement, not from small steps, so rounding does not build up. Example at zoom
            // 2: start (10,10) and displacement (45,15) give (32,17), since 22.5 and 7.5 truncate
            // to 22 and 7. Offset receives the difference from the current TopLeft and also moves
            // nested states.
            Point offset = new Point(CurrentPoint.X - FirstPoint.X, CurrentPoint.Y - FirstPoint.Y);
            IStateBase[] states = m_selection.GetSnapshot<IStateBase>();

            int i = 0;
            foreach (IStateBase state in states)
            {
                // The index assumes this snapshot has the same order and length as the one
                // BeginStateDrag recorded.
                Point startDrag = m_dragStatePositions[i++];
                Point p = new Point(startDrag.X + (int)(offset.X / Zoom), startDrag.Y + (int)(offset.Y / Zoom));
                Point cur = state.TopLeft;
                var newOffset = new Point(p.X - cur.X, p.Y - cur.Y);
                Offset(state, newOffset);
            }
        }

        private void Reload()
        {
            // A reload resets panning to the origin and defers the layout to the next paint.
            Pan = new Point(0, 0);
            m_needsLayout = true;
            Invalidate();
        }

        private void DoLayout()
        {
            EndHover();
            IStatechart root = m_statechartDocument.Root;

            if (m_needsLayout)
            {
                // The whole tree is laid out from the root, using a Graphics created for this
                // control, and the flag is cleared afterwards.
                using (Graphics g = CreateGraphics())
                    m_renderer.Layout(root, g);
                m_needsLayout = false;
            }
        }

        private void EndHover()
        {
            // StopHover is raised only if a hover event was raised earlier, but the timer is
            // stopped on every call.
            if (m_startHover)
            {
                m_startHover = false;
                OnStopHover(EventArgs.Empty);
            }

            m_hoverTimer.Stop();
        }

        private void BeginStateDrag()
        {
            // Records each selected state's TopLeft at mouse down. Point is a struct, so the array
            // keeps values that later moves do not change.
            m_isDraggingSelection = true;
            IStateBase[] states = m_selection.GetSnapshot<IStateBase>();
            m_dragStatePositions = new Point[states.Length];
            m_dragRect = GetBounds(states);
            m_dragRect.Offset(-FirstPoint.X, -FirstPoint.Y); //make origin at mouse down

            int index = 0;
            foreach (IStateBase state in states)
                m_dragStatePositions[index++] = state.TopLeft; //copy
        }

        private void Offset(IStateBase state, Point offset)
        {
            // The shift is applied recursively through a composite state's statecharts, so every
            // nested state's TopLeft moves by the same amount and a moved composite carries its
            // contents along.
            Point topLeft = state.TopLeft;
            state.TopLeft = new Point(topLeft.X + offset.X, topLeft.Y + offset.Y);

            IState compositeState = state as IState;

            if (compositeState != null)
            {
                foreach (IStatechart statechart in compositeState.Statecharts)
                {
                    Offset(statechart, offset);
                }
            }
        }

        private void Offset(IStatechart statechart, Point offset)
        {
            foreach (IStateBase state in statechart.States)
            {
                Offset(state, offset);
            }
        }

        private void DropStates(ICollection<IStateBase> states, Point dropPoint, Point offset)
        {
            //offset each state's bounds
            foreach (IStateBase s in states)
                Offset(s, offset);

            //reparent states based on dropPoint
            IStateBase dropState = PickState(dropPoint);
            // The root statechart is the target when the drop point is over no state outside the
            // selection.
            IStatechart dropStatechart = m_statechartDocument.Root;
            if (dropState != null)
            {
                dropStatechart = m_renderer.PickStatechart(dropState, GdiUtil.InverseTransform(Transform, dropPoint));
                // A composite state that has no statechart at the drop point gets a new one.
                // Any other state passes the drop to the statechart that holds it.
                if (dropStatechart == null)
                {
                    IState composite = dropState as IState;
                    if (composite != null)
                    {
                        dropStatechart = m_statechartDocument.Root.CreateStatechart();
                        composite.Statecharts.Add(dropStatechart);
                    }
                    else
                        dropStatechart = dropState.Parent;
                }
            }

            // The document moves the states to the chosen statechart, and a layout is requested
            // for the next paint.
            m_statechartDocument.ReparentStates(states, dropStatechart);
            m_needsLayout = true;
        }

        #region private class Members
        /// <summary>
        /// Editable copy of a transition used during a drag. Only the end states and positions can
        /// change, while Event, Guard and Action keep the values copied from the source.
        /// </summary>
        private class DragTransition : ITransition
        {
            public DragTransition(ITransition transition)
            {
                m_event = transition.Event;
                m_guard = transition.Guard;
                m_action = transition.Action;
                m_fromState = transition.FromState;
                m_fromPosition = transition.FromPosition;
                m_toState = transition.ToState;
                m_toPosition = transition.ToPosition;
            }

            /// <summary>
            /// A new transition from a border starts with only its source end; the destination is
            /// filled in by OnMouseMove.
            /// </summary>
            public DragTransition(IStateBase fromState, float fromPosition)
            {
                m_fromState = fromState;
                m_fromPosition = fromPosition;
            }

            public string Event
            {
                get { return m_event; }
                set { } // can't set event via drag control
            }

            public string Guard
            {
                get { return m_guard; }
                set { } // can't set guard via drag control
            }

            public string Action
            {
                get { return m_action; }
                set { } // can't set action via drag control
            }

            public IStateBase FromState
            {
                get { return m_fromState; }
                set { m_fromState = value; }
            }

            public float FromPosition
            {
                get { return m_fromPosition; }
                set { m_fromPosition = value; }
            }

            public IStateBase ToState
            {
                get { return m_toState; }
                set { m_toState = value; }
            }

            public float ToPosition
            {
                get { return m_toPosition; }
                set { m_toPosition = value; }
            }

            private string m_event;
            private string m_guard;
            private string m_action;
            private IStateBase m_fromState;
            private float m_fromPosition;
            private IStateBase m_toState;
            private float m_toPosition;
        }

        /// <summary>
        /// Acts as both the document and its root statechart: Root returns itself, it has no
        /// states, its Size is 1, and commands and re-parenting do nothing. Its events are never
        /// raised. Its states array and selection are static, so every instance shares them.
        /// </summary>
        private class EmptyStatechart : IStatechartDocument, IStatechart
        {
            public IStatechart Root {get{return this;}}
            public Selection<IStatechartObject> Selection { get { return s_selection; } }
            public void DoLogicalCommand(ThreadStart command, string commandName) { }
            public void ReparentStates(ICollection<IStateBase> states, IStatechart statechart) { }
            
            public event EventHandler<ItemInsertedEventArgs<IStatechartObject>> ObjectInserted;
            public event EventHandler<ItemRemovedEventArgs<IStatechartObject>> ObjectRemoved;
            public event EventHandler<Pridaren.Editors.Models.ItemChangedEventArgs<IStatechartObject>> ObjectChanged;
            public event EventHandler Reloaded;
            
            public int Size
            {
                get { return 1; }
                set { }
            }

            public IState Parent
            {
                get { return null; }
            }

            public IList<IStateBase> States
            {
                get { return s_states; }
            }

            public ITransition CreateTransition()
            {
                throw new InvalidOperationException("Can't get here");
            }

            public IStatechart CreateStatechart()
            {
                throw new InvalidOperationException("Can't get here");
            }

            private static IState[] s_states = new IState[0];
            private static Selection<IStatechartObject> s_selection = new Selection<IStatechartObject>();
        }
        #endregion

        private IStatechartDocument m_statechartDocument;
        private Selection<IStatechartObject> m_selection;
        private StatechartRenderer m_renderer;
        /// <summary>
        /// Result of the last Pick call.
        /// </summary>
        private HitRecord m_hitRecord;
        private int m_margin = 16;

        private Rectangle m_dragRect;
        /// <summary>
        /// TopLeft of each selected state at the start of a drag, in the order of the selection
        /// snapshot.
        /// </summary>
        private Point[] m_dragStatePositions;
        private bool m_isDraggingSelection;
        /// <summary>
        /// Non-null only during a transition drag. Holds the preview ends that OnMouseUp compares
        /// with OriginalTransition and copies onto the real transition.
        /// </summary>
        private DragTransition m_dragTransition;
        /// <summary>
        /// True when the source end of an existing transition is being dragged; false for the
        /// destination end and for new transitions.
        /// </summary>
        private bool m_isDraggingSource;
        private bool m_isSizingState;
        private Size m_dragSize;
        private IStatechart m_dividerStatechart;
        private int m_dividerSize;
        private bool m_isDraggingDivider;

        private System.Windows.Forms.Timer m_hoverTimer;
        /// <summary>
        /// True from a raised hover event until EndHover raises StopHover.
        /// </summary>
        private bool m_startHover;
        private IStateBase m_hoverState;
        private ITransition m_hoverTransition;
        /// <summary>
        /// Object hovered at the last mouse move, compared with the next one to detect a change.
        /// </summary>
        private object m_hoverObject;

        /// <summary>
        /// Set by reloads, renderer changes, state or statechart insertions, resizes and drops;
        /// cleared only by DoLayout.
        /// </summary>
        private bool m_needsLayout;
    }
}

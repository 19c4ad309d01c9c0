using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

using Sce.Atf;
using Sce.Atf.Controls;

using Pridaren.Editors.Models;
using Pridaren.Editors.Selection;

namespace Pridaren.Controls.Circuits
{
    /// <summary>
    /// Class to display a circuit graph in 2D, allow panning and zooming,
    /// display a grid, pick circuit objects and size the pixel-based window to
    /// the axes limits of a given bounding</summary>
    public class CircuitControl : GraphControl
    {
        /// <summary>
        /// Constructor that takes a document</summary>
        /// <param name="document">A ICircuitDocument for this CircuitControl</param>
        /// <param name="style">CircuitStyle for rendering the circuit and processing events</param>
        public CircuitControl(ICircuitDocument document, CircuitStyle style)
        {
            m_style = style;
            m_style.Redraw += style_Redraw;

            m_hoverTimer = new Timer();
            m_hoverTimer.Interval = 500;
            m_hoverTimer.Tick += hoverTimer_Tick;

            SetStyle(
                ControlStyles.DoubleBuffer |
                ControlStyles.UserPaint |
                ControlStyles.AllPaintingInWmPaint,
                true);

            MaxZoom = 1.3333f;
            AutoPan = true;

            CircuitDocument = document;
        }

        /// <summary>
        /// Dispose any resources held by CircuitControl</summary>
        /// <param name="disposing">True to release both managed and unmanaged resources; false to release only unmanaged resources</param>
        protected override void Dispose(bool disposing)
        {
            // The document is cleared first so its handlers are removed and an EmptyCircuit is put
            // in place, before the style and timer are released.
            if (disposing)
            {
                // Dispose of existing document
                CircuitDocument = null;

                m_style.Redraw -= style_Redraw;

                EndHover();
                EndInput();

                m_hoverTimer.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Gets and sets CircuitControl's ICircuitDocument</summary>
        public ICircuitDocument CircuitDocument
        {
            get { return m_circuitDocument; }
            // The old document's handlers are removed before new ones are attached, so events from
            // a replaced document never reach this control. Setting null installs an EmptyCircuit,
            // so m_circuitDocument and m_selection are never null after construction.
            set
            {
                // Are we replacing an existing CircuitDocument
                if (m_circuitDocument != null)
                {
                    // Unregister from old CircuitDocument
                    m_circuitDocument.ObjectInserted -= circuit_ObjectInserted;
                    m_circuitDocument.ObjectRemoved -= circuit_ObjectRemoved;
                    m_circuitDocument.ObjectChanged -= circuit_ObjectChanged;
                    m_circuitDocument.Reloaded -= circuit_Reloaded;
                    m_selection.Changed -= selection_SelectionChanged;
                }

                // Check if user trying to set NULL circuit document
                if (value == null)
                {
                    value = new EmptyCircuit();
                    AllowDrop = false;
                }
                else
                {
                    AllowDrop = true;
                }

                // Set new CircuitDocument
                m_circuitDocument = value;
                m_circuitDocument.ObjectInserted += circuit_ObjectInserted;
                m_circuitDocument.ObjectRemoved += circuit_ObjectRemoved;
                m_circuitDocument.ObjectChanged += circuit_ObjectChanged;
                m_circuitDocument.Reloaded += circuit_Reloaded;
                m_selection = m_circuitDocument.Selection;
                m_selection.Changed += selection_SelectionChanged;

                // Reload reads the new document's Circuit, so it must run after m_circuitDocument
                // is assigned.
                Reload();
            }
        }

        /// <summary>
        /// Gets CircuitControl's CircuitStyle</summary>
        public CircuitStyle Style
        {
            get { return m_style; }
        }

        /// <summary>
        /// Gets or sets option causing dragging a wire from an output back into itself to
        /// be disallowed. Default is false.</summary>
        public bool NoSelfConnections
        {
            get { return m_noSelfConnections; }
            set { m_noSelfConnections = value; }
        }

        /// <summary>
        /// Gets or sets option that allows a single output to feed multiple inputs.
        /// Default is true.</summary>
        public bool AllowFanOut
        {
            get { return m_allowFanOut; }
            set { m_allowFanOut = value; }
        }

        /// <summary>
        /// Gets or sets option that allows multiple outputs feeding into the same input.
        /// Default is false.</summary>
        public bool AllowFanIn
        {
            get { return m_allowFanIn; }
            set { m_allowFanIn = value; }
        }

        /// <summary>
        /// Gets or sets option that enables child controls of the circuit elements</summary>
        public bool ElementControlsEnabled
        {
            get { return m_elementControlsEnabled; }
            set
            {
                m_elementControlsEnabled = value;
                foreach (Control c in m_elementControls.Values)
                    c.Enabled = value;
            }
        }

        /// <summary>
        /// Gets or sets option that keeps wire input controls from popping-up showing the
        /// current value at that input</summary>
        public bool WireControlsEnabled
        {
            get { return m_wireControlsEnabled; }
            set
            {
                m_wireControlsEnabled = value;
                if (!value)
                    EndInput();
            }
        }

        /// <summary>
        /// Gets the element picked by the most recent call to Pick()</summary>
        public IElement PickedElement
        {
            get { return m_pickedElement; }
        }

        /// <summary>
        /// Gets the input picked by the most recent call to Pick()</summary>
        public IPin PickedInput
        {
            get { return m_pickedInput; }
        }

        /// <summary>
        /// Gets the output picked by the most recent call to Pick()</summary>
        public IPin PickedOutput
        {
            get { return m_pickedOutput; }
        }

        /// <summary>
        /// Gets the wire picked by the most recent call to Pick()</summary>
        public IWire PickedWire
        {
            get { return m_pickedWire; }
        }

        /// <summary>
        /// Event raised when a wire is hit-tested, for example, on a mouse-up.</summary>
        public event EventHandler WirePicked;

        /// <summary>
        /// Event raised for element hover.</summary>
        public event EventHandler<HoverEventArgs<IElement, IPin>> ElementHover;

        /// <summary>
        /// Event raised for wire hover.</summary>
        public event EventHandler<HoverEventArgs<IWire, Object>> WireHover;

        /// <summary>
        /// Event raised for stop hover. This is called on any event that should stop a Hover,
        /// including wire picked, mouse down, or mouse moved.</summary>
        public event EventHandler StopHover;

        /// <summary>
        /// Hit-tests all circuit objects at client point p. Finds objects for 
        /// which GraphStyle.HitTest() succeeded.</summary>
        /// <param name="p">Point to hit-test</param>
        public void Pick(Point p)
        {
            using (Graphics g = CreateGraphics())
            {
                var xf = Transform;
                p = GdiUtil.InverseTransform(xf, p);
                m_style.Pick(
                    m_circuit.Elements,
                    p,
                    out m_pickedElement,
                    out m_pickedInput,
                    out m_pickedOutput,
                    out m_pickedWire,
                    g);
            }
        }

        /// <summary>
        /// Centers the given collection of elements on the center of this control.</summary>
        /// <param name="elements">Elements to center</param>
        public void Center(ICollection<IElement> elements)
        {
            Center(elements, new Point(Width / 2, Height / 2));
        }

        /// <summary>
        /// Centers the given collection of elements on the given client point. Note that
        /// originally, the elements were centered on the <c>GraphControl</c> center, and then
        /// expressed in terms of the current pan and zoom settings. Thus, this operation
        /// is zoom-state-invariant.</summary>
        /// <param name="elements">Elements to center</param>
        /// <param name="clientPoint">Client point to center</param>
        public void Center(ICollection<IElement> elements, Point clientPoint)
        {
            Rectangle elementsBounds = GetBounds(elements);
            var xf = Transform;
            elementsBounds = GdiUtil.InverseTransform(xf, elementsBounds);

            Point clientDelta = GdiUtil.InverseTransform(xf, clientPoint);
            clientDelta.X -= elementsBounds.Left + elementsBounds.Width / 2;
            clientDelta.Y -= elementsBounds.Top + elementsBounds.Height / 2;

            foreach (IElement element in elements)
                element.Position = new Point(element.Position.X + clientDelta.X, element.Position.Y + clientDelta.Y);
        }

        /// <summary>
        /// Gets an element's bounding rectangle, using this control's current
        /// transform, so the bound size is in screen pixels</summary>
        /// <param name="element">Element whose bound is computed</param>
        /// <returns>Bounding rectangle</returns>
        public Rectangle GetBounds(IElement element)
        {
            Rectangle result;
            using (Graphics g = CreateGraphics())
            {
                g.Transform = Transform;
                result = m_style.GetBounds(element, g);
            }
            return result;
        }

        /// <summary>
        /// Gets bounding rectangle of all circuit elements, using this control's
        /// current transform, so the bound size is in screen pixels</summary>
        /// <param name="elements">Elements to bound</param>
        /// <returns>Bounding rectangle</returns>
        public Rectangle GetBounds(ICollection<IElement> elements)
        {
            Rectangle bounds;
            using (Graphics g = CreateGraphics())
            {
                g.Transform = Transform;
                bounds = m_style.GetBounds(elements, g);
            }
            return bounds;
        }

        /// <summary>
        /// Frames the axes limits to the current bounding box. Frames both wrt x and y
        /// limits</summary>
        public void FrameSelection()
        {
            IElement[] elements = m_selection.GetSnapshot<IElement>();
            Frame(elements);
        }

        /// <summary>
        /// Frames a single element wrt the screen</summary>
        /// <param name="element">Element to frame</param>
        public void Frame(IElement element)
        {
            Rectangle elementBounds = GetBounds(element);
            Frame(elementBounds);
        }

        /// <summary>
        /// Frames a collection of elements wrt the screen</summary>
        /// <param name="elements">Elements to frame</param>
        public void Frame(ICollection<IElement> elements)
        {
            Rectangle elementBounds = Rectangle.Empty;
            if ((elements != null) && (elements.Count > 0))
            {
                elementBounds = GetBounds(elements);
            }
            else if ((m_circuit != null) && (m_circuit.Elements.Count > 0))
            {
                elementBounds = GetBounds(m_circuit.Elements);
            }

            if (!elementBounds.IsEmpty)
            {
                Frame(elementBounds);
            }
        }

        /// <summary>
        /// Pans the view to bring all selected elements in view</summary>
        public void EnsureVisibleSelection()
        {
            IElement[] elements = m_selection.GetSnapshot<IElement>();
            EnsureVisible(elements);
        }

        /// <summary>
        /// Pans the view to bring all the given elements in view</summary>
        public void EnsureVisible(ICollection<IElement> elements)
        {
            if (elements.Count > 0)
            {
                Rectangle elementBounds = GetBounds(elements);
                EnsureVisible(elementBounds);
            }
        }

        /// <summary>
        /// Snaps point to nearest grid point, if CircuitStyle.SnapToGrid is true;
        /// otherwise returns point</summary>
        /// <param name="original">Original point</param>
        /// <returns>New point</returns>
        public virtual Point SnapToGrid(Point original)
        {
            return m_style.SnapToGrid
                ? ChartUtil.SnapToGrid(original, m_style.HorizontalGridSpacing, m_style.VerticalGridSpacing)
                : original;
        }

        /// <summary>
        /// Called to raise WirePicked event</summary>
        /// <param name="eventArgs">Event arguments</param>
        protected virtual void OnWirePicked(EventArgs eventArgs)
        {
            if (WirePicked != null)
                WirePicked(this, EventArgs.Empty);
        }

        /// <summary>
        /// Raises ElementHover event</summary>
        /// <param name="e">ElementHover event arguments</param>
        protected virtual void OnElementHover(HoverEventArgs<IElement, IPin> e)
        {
            if (ElementHover != null)
                ElementHover(this, e);
        }

        /// <summary>
        /// Raises WireHover event</summary>
        /// <param name="e">WireHover event arguments</param>
        protected virtual void OnWireHover(HoverEventArgs<IWire, Object> e)
        {
            if (WireHover != null)
                WireHover(this, e);
        }

        /// <summary>
        /// Raises StopHover event</summary>
        /// <param name="e">Event arguments</param>
        protected virtual void OnStopHover(EventArgs e)
        {
            if (StopHover != null)
                StopHover(this, e);
        }

        /// <summary>
        /// Queries whether a drag wire at the current Pick pixel is over a legal input element/pin
        /// on the circuit</summary>
        /// <param name="dragWire">User wire being dragged during user input</param>
        /// <param name="element">The user's candidate element</param>
        /// <param name="pin">The user's candidate pin</param>
        /// <returns>True, if user's candidate can legally accept the wire's output</returns>
        protected virtual bool IsDragOverLegalInput(IWire dragWire, IElement element, IPin pin)
        {
            // Pins connect only when their type names match. NoSelfConnections also blocks a wire
            // whose ends are on the same element.
            if (dragWire.OutputPin.TypeName != pin.TypeName)
                return false;

            if (m_noSelfConnections && element == dragWire.OutputElement)
                return false;

            return true;
        }

        /// <summary>
        /// Queries whether a drag wire at the Pick pixel is over a legal output element/pin
        /// on the circuit</summary>
        /// <param name="dragWire">User wire being dragged during user input</param>
        /// <param name="element">The user's candidate element</param>
        /// <param name="pin">The user's candidate pin</param>
        /// <returns>True if user's candidate can legally be driven by this wire's input</returns>
        protected virtual bool IsDragOverLegalOutput(IWire dragWire, IElement element, IPin pin)
        {
            if (dragWire.InputPin.TypeName != pin.TypeName)
                return false;

            if (m_noSelfConnections && element == dragWire.InputElement)
                return false;

            return true;
        }

        /// <summary>
        /// Processes dialog keystrokes. This override assumes the control is composed of
        /// circuit elements, and allows each element to be selectable with the arrow keys.</summary>
        /// <param name="keyData">Keystroke</param>
        /// <returns>True if keystroke was used or consumed; False, otherwise</returns>
        protected override bool ProcessDialogKey(Keys keyData)
        {
            // The modifiers are kept apart so Shift or Ctrl with an arrow can extend or toggle the
            // selection through Select. Only the key code is compared with the arrows.
            Keys modifierKeys = (keyData & Keys.Modifiers);
            keyData &= Keys.KeyCode;
            if (keyData == Keys.Up ||
                keyData == Keys.Right ||
                keyData == Keys.Down ||
                keyData == Keys.Left)
            {
                // The arrow is consumed only when the last selected object is an element.
                // Otherwise it falls through to base handling, such as focus navigation.
                if (m_selection.Count > 0)
                {
                    // get the last primary selected object
                    var element = m_selection.LastSelected as IElement;
                    if (element != null)
                    {
                        Rectangle nearestRect;
                        IElement nextElement = FindNearestElement(element, keyData, out nearestRect);
                        if (nextElement != null)
                        {
                            m_selection.Select(nextElement, modifierKeys);
                            PanToRect(nearestRect);
                        }
                        // Returns true even when no element lies in that direction, so the arrow
                        // never moves focus away while an element is selected.
                        return true;
                    }
                }
            }
            // Passes the key code together with its modifiers, so base handling sees the
            // original key.
            return base.ProcessDialogKey(keyData | modifierKeys);
        }

        /// <summary>
        /// Locates the closest Element in the arrow direction between startElement and the
        /// nearestRect, a rectangle bounding all Elements</summary>
        /// <param name="startElement">Element used as start of search</param>
        /// <param name="arrow">Arrow direction used to search</param>
        /// <param name="nearestRect">The resulting Rectangle bounding the closest Element</param>
        /// <returns>The closest Element, or null if there is none in the arrow direction</returns>
        protected IElement FindNearestElement(IElement startElement, Keys arrow, out Rectangle nearestRect)
        {
            nearestRect = new Rectangle();
            IElement nearestElement = null;
            int minDistanceSq = int.MaxValue;
            using (Graphics g = CreateGraphics())
            {
                g.Transform = Transform;
                Rectangle startRect = m_style.GetBounds(startElement, g);

                // compare distances between rects
                foreach (IElement element in m_circuit.Elements)
                {
                    if (element != startElement)
                    {
                        Rectangle elementRect = m_style.GetBounds(element, g);

                        // calculate distance from start element
                        int distSq = CalculateDistance(startRect, arrow, elementRect);
                        // A strict less-than means candidates scored int.MaxValue are never
                        // chosen.
                        if (distSq < minDistanceSq)
                        {
                            minDistanceSq = distSq;
                            nearestElement = element;
                            nearestRect = elementRect;
                        }
                    }
                }
            }
            return nearestElement;
        }

        /// <summary>
        /// Adjusts default GraphControl behavior to be more correct for more sophisticated
        /// user dragging behavior with circuits, for example, dynamic setting of the icon
        /// used depending on what is under the cursor as it's being dragged; also,
        /// GraphControl zooms based on mouse-wheel clicks, not mouse-wheel movement.
        /// Also, ends a hover</summary>
        /// <param name="e">The <c>MouseEventArgs</c> instance containing the event data</param>
        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);

            Focus();

            EndHover();
            EndInput();

            // See if user is starting a pan or zoom
            if ((ModifierKeys & Keys.Alt) != 0)
            {
                if (e.Button == MouseButtons.Left || e.Button == MouseButtons.Middle)
                {
                    IsPanning = true;
                }
                else if (e.Button == MouseButtons.Right)
                {
                    IsZooming = true;
                }
                HideElementControls();
                return;
            }

            if (e.Button == MouseButtons.Left)
            {
                Pick(FirstPoint);
                Keys modifierKeys = ModifierKeys;

                // Hit-tests a wire? 
                if (m_pickedWire != null)
                {
                    // If modifier keys are not used and clicking on an object in an existing
                    // multiple-object selection, then no change. This way we preserve an
                    // existing multiple-object selection.
                    if (modifierKeys == Keys.None && m_selection.Contains(m_pickedWire))
                    {
                        modifierKeys = Keys.Shift;
                    }
                    m_selection.Select(m_pickedWire, modifierKeys);
                    OnWirePicked(EventArgs.Empty);
                    return;
                }

                // Hit-tests an element?
                if (m_pickedElement != null)
                {
                    if (e.Button == MouseButtons.Left)
                    {
                        IWire existing = null;
                        bool fromOutput = false;

                        // See if user clicked on an output/input pin with an existing connection:
                        // We may show the user the "existing wire" regardless of whether the circuit
                        // allows multiple fan-in/fan-out connections.
                        var lastWire = m_selection.GetLastSelected<IWire>();
                        if (lastWire != null)
                        {
                            if (lastWire.OutputElement == m_pickedElement
                                && lastWire.OutputPin == m_pickedOutput)
                            {
                                existing = lastWire;
                                fromOutput = false;
                            }
                            else if (lastWire.InputElement == m_pickedElement
                                && lastWire.InputPin == m_pickedInput)
                            {
                                existing = lastWire;
                                fromOutput = true;
                            }
                        }

                        // In case the lastWire (if any) didn't have a connection to this element,
                        // do a general search for candidate wires.
                        if (existing == null)
                        {
                            // With fan-out off, dragging from a connected output moves its one
                            // wire. With fan-in off, dragging from a connected input does the
                            // same. Otherwise a new wire is started.
                            if (m_pickedOutput != null && !m_allowFanOut)
                            {
                                existing = Util.GetFirstConnection(m_pickedElement, m_pickedOutput);
                                fromOutput = false;
                            }
                            else if (m_pickedInput != null && !m_allowFanIn)
                            {
                                existing = Util.GetFirstConnection(m_pickedElement, m_pickedInput);
                                fromOutput = true;
                            }
                        }

                        if (existing != null)
                        {
                            // existing connection - use true wire in operation
                            StartExistingWireDrag(existing, fromOutput);
                            return;
                        }

                        // Is hit on an element's output pin?
                        if (m_pickedOutput != null)
                        {
                            // no existing connection create new wire to drag around
                            StartNewWireDrag(m_pickedOutput, true);
                            return;
                        }

                        // Is hit on an element's input pin?
                        if (m_pickedInput != null)
                        {
                            // With wire controls on, a click on an input opens its in-place editor
                            // and never starts a wire. If the pin offers no control, the click
                            // does nothing.
                            if (m_wireControlsEnabled)
                            {
                                // in-place editor should be activated
                                m_wireControl = m_pickedInput.GetPinControl(m_pickedElement, FirstPoint);
                                if (m_wireControl != null)
                                {
                                    Controls.Add(m_wireControl);
                                    return;
                                }
                            }
                            else
                            {
                                // no existing connection create new wire to drag around
                                StartNewWireDrag(m_pickedInput, false);
                                return;
                            }
                        }
                        else
                        {
                            // If modifier keys are not used and clicking on an object in an existing
                            // multiple-object selection, then no change. This way we preserve an
                            // existing multiple-object selection.
                            if (modifierKeys == Keys.None && m_selection.Contains(m_pickedElement))
                            {
                                modifierKeys = Keys.Shift;
                            }
                            m_selection.Select(m_pickedElement, modifierKeys);

                            // set up dragging selection
                            m_isDraggingSelection = true;

                            // save element positions
                            IElement[] elements = m_selection.GetSnapshot<IElement>();
                            // Start positions are saved in snapshot order, so OffsetSelection and
                            // OnMouseUp index them the same way.
                            m_dragElementPositions = new Point[elements.Length];

                            using (Graphics g = CreateGraphics())
                            {
                                g.Transform = Transform;
                                m_dragRect = m_style.GetBounds(elements, g);
                                // translate to world coordinates
                                m_dragRect.Offset(new Point(-FirstPoint.X, -FirstPoint.Y));
                            }

                            int j = 0;
                            foreach (IElement element in elements)
                            {
                                m_dragElementPositions[j++] = element.Position;
                            }
                            return;
                        }
                    }
                }
                else
                {
                    // multi-select
                    IsMultiSelecting = true;
                }
            }
        }

        private void StartNewWireDrag(IPin pin, bool fromOutput)
        {
            m_dragWire = new DragWire(m_pickedElement, pin, fromOutput);
            m_style.BeginWireDrag(null, m_dragWire);
            m_style.DragPoint = FirstPoint;
            m_dragWireFromOutput = fromOutput;
            Cursor = Cursors.UpArrow;
        }

        private void StartExistingWireDrag(IWire existing, bool fromOutput)
        {
            m_dragWire = new DragWire(existing);
            m_style.BeginWireDrag(existing, m_dragWire);
            m_style.DragPoint = FirstPoint;
            m_dragWireFromOutput = fromOutput;
            Cursor = Cursors.UpArrow;
        }

        /// <summary>
        /// Changes to the appropriate icon depending on what is under the cursor as
        /// it is dragged; also, allows dragging a selected group of elements</summary>
        /// <param name="e">Event arguments</param>
        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);

            if (DragOverThreshold)
            {
                HideElementControls();
                if (m_isDraggingSelection)
                {
                    OffsetSelection();
                    Refresh();
                }
                else if (m_style.IsDragging)
                {
                    m_style.DragPoint = new Point(e.X, e.Y);
                    Pick(DragPoint);
                    if (m_dragWireFromOutput)
                    {
                        if (IsDragOverLegalInput())
                        {
                            m_dragWire.InputElement = m_pickedElement;
                            m_dragWire.InputPin = m_pickedInput;
                            Cursor = Cursors.UpArrow;
                        }
                        else
                        {
                            m_dragWire.InputElement = null;
                            m_dragWire.InputPin = null;
                            Cursor = Cursors.No;
                        }
                    }
                    else
                    {
                        if (IsDragOverLegalOutput())
                        {
                            m_dragWire.OutputElement = m_pickedElement;
                            m_dragWire.OutputPin = m_pickedOutput;
                            Cursor = Cursors.UpArrow;
                        }
                        else
                        {
                            m_dragWire.OutputElement = null;
                            m_dragWire.OutputPin = null;
                            Cursor = Cursors.No;
                        }
                    }
                    Invalidate();
                }
            }
            // mouse not dragging
            else if (e.Button == MouseButtons.None)
            {
                Pick(CurrentPoint);

                // save potential hover data
                m_hoverElement = m_pickedElement;
                m_hoverPin = (m_pickedInput != null) ? m_pickedInput : m_pickedOutput;
                m_hoverWire = m_pickedWire;

                Cursor = Cursors.Arrow;

                // initialize to no hover
                object hoverObject = m_pickedElement;
                Object hoverPart = null;

                if (m_pickedElement != null)
                {
                    // Hit-tests an unconnected input pin or an output pin?
                    if ((m_pickedInput != null && !Util.IsConnected(m_pickedElement, m_pickedInput)) ||
                        (m_pickedOutput != null))
                    {
                        Cursor = Cursors.UpArrow;
                    }
                    hoverPart = (m_pickedInput != null) ? m_pickedInput : m_pickedOutput;
                }
                else if (m_pickedWire != m_dragWire)
                {
                    hoverObject = m_pickedWire;
                }

                // The timer restarts only when the hovered object or pin changes, so still mouse
                // moves over the same object do not delay the hover.
                if (hoverObject != m_hoverObject || hoverPart != m_hoverPart)
                {
                    m_hoverObject = hoverObject;
                    m_hoverPart = hoverPart;

                    m_hoverTimer.Start();
                }
            }
        }

        /// <summary>
        /// Completes wire dragging from output to input or input to output, or completes
        /// multi-selection, or drags a group of selected elements or ends panning or zooming</summary>
        /// <param name="e">Event arguments</param>
        protected override void OnMouseUp(MouseEventArgs e)
        {
            // A box-select is finished on any button's release, whichever button started it.
            if (IsMultiSelecting)
            {
                // multi-select
                try
                {
                    // cache the modifier keys
                    Keys modifiers = ModifierKeys;

                    // do multiple selection
                    SelectModeUtils.BeginUpdate(m_selection, modifiers);

                    var dragRect = SelectionRect;

                    using (Graphics graphics = CreateGraphics())
                    {
                        graphics.Transform = Transform;

                        // ShiftCtrl switches from selecting elements to wires.
                        bool selectElements = true;
                        var pickables = Elements;
                        // Reads ModifierKeys again rather than using the cached value. Exactly
                        // Shift+Ctrl picks wires, and Ctrl is then cleared so the selection is
                        // extended as with Shift alone.
                        if (ModifierKeys == (Keys.Shift | Keys.Control))
                        {
                            pickables = Wires;
                            selectElements = false;
                            // turn off control modifier
                            modifiers ^= Keys.Control;
                        }

                        // if objects of the other kind are selected then clear selection
                        if ((selectElements && m_selection.GetSnapshot<IWire>().Length > 0) ||
                            (!selectElements && m_selection.GetSnapshot<IElement>().Length > 0))
                        {
                            m_selection.Clear();
                        }

                        // pick chart items from the current circuit
                        foreach (var item in m_style.Pick(pickables, dragRect, graphics))
                        {
                            SelectModeUtils.Extend(m_selection, item, modifiers);
                        }
                    }
                }
                finally
                {
                    m_selection.EndUpdate();
                }
                // call to repaint the selection going back to normal
                Invalidate();
            }
            else if (e.Button == MouseButtons.Left)
            {
                // if user's mouse has moved enough not to be a mouse click,
                //  then handle wire dragging
                if (DragOverThreshold)
                {
                    // Elements have already been moved live during the drag. They are put back to
                    // their start positions before the command runs, so the command applies the
                    // change again from the saved state. This records the whole drag as one
                    // undoable step, "Drag Elements". After the swap, m_dragElementPositions holds
                    // the final positions.
                    if (m_isDraggingSelection)
                    {
                        IElement[] draggedElements = m_selection.GetSnapshot<IElement>();
                        int j;
                        // swap old with new positions
                        for (j = 0; j < draggedElements.Length; j++)
                        {
                            Point pos = draggedElements[j].Position;
                            draggedElements[j].Position = m_dragElementPositions[j];
                            m_dragElementPositions[j] = pos;
                        }

                        m_circuitDocument.DoLogicalCommand(
                            delegate
                            {
                                for (int i = 0; i < draggedElements.Length; i++)
                                {
                                    draggedElements[i].Position = m_dragElementPositions[i];
                                }
                            }, "Drag Elements");
                    }
                    else if (m_style.IsDragging)
                    {
                        // only create a new wire or modify a wire if it has changed in some way
                        if (m_style.OriginalWire == null ||                // add new wire?
                            (m_style.OriginalWire.InputElement != m_style.DragWire.InputElement ||
                            m_style.OriginalWire.InputPin != m_style.DragWire.InputPin ||
                            m_style.OriginalWire.OutputElement != m_style.DragWire.OutputElement ||
                            m_style.OriginalWire.OutputPin != m_style.DragWire.OutputPin))
                        {
                            m_circuitDocument.DoLogicalCommand(
                                delegate
                                {
                                    // Picks again at the last drag point inside the command, so
                                    // the connect or disconnect uses the pin under the cursor at
                                    // release.
                                    Pick(DragPoint);

                                    if (m_dragWireFromOutput && IsDragOverLegalInput())
                                    {
                                        // With fan-in off, an input keeps at most one wire.
                                        // Another wire already on the target input is dropped, but
                                        // the wire being re-routed is left alone so it is not
                                        // disconnected from itself.
                                        if (!m_allowFanIn)
                                        {
                                            // remove any existing connection
                                            IWire conn = Util.GetFirstConnection(
                                                m_pickedElement, m_pickedInput);
                                            if (conn != null && conn != m_style.OriginalWire)
                                            {
                                                m_circuit.Disconnect(conn);
                                            }
                                        }

                                        // edit existing?
                                        if (m_style.OriginalWire != null)
                                        {
                                            m_style.OriginalWire.InputElement = m_pickedElement;
                                            m_style.OriginalWire.InputPin = m_pickedInput;
                                        }
                                        // otherwise add a new wire
                                        else
                                        {
                                            m_circuit.Connect(
                                                m_style.DragWire.OutputElement, m_style.DragWire.OutputPin,
                                                m_pickedElement, m_pickedInput);
                                        }
                                    }
                                        // not dragging from output
                                    else if (!m_dragWireFromOutput && IsDragOverLegalOutput())
                                    {
                                        // With fan-out off, an output keeps at most one wire,
                                        // handled the same way as fan-in above.
                                        if (!m_allowFanOut)
                                        {
                                            // remove any existing connection
                                            IWire conn = Util.GetFirstConnection(
                                                m_pickedElement, m_pickedOutput);
                                            if (conn != null && conn != m_style.OriginalWire)
                                            {
                                                m_circuit.Disconnect(conn);
                                            }
                                        }

                                        // edit existing?
                                        if (m_style.OriginalWire != null)
                                        {
                                            m_style.OriginalWire.OutputElement = m_pickedElement;
                                            m_style.OriginalWire.OutputPin = m_pickedOutput;
                                        }
                                        // otherwise add a new wire
                                        else
                                        {
                                            m_circuit.Connect(
                                                m_pickedElement, m_pickedOutput,
                                                m_style.DragWire.InputElement, m_style.DragWire.InputPin);
                                        }
                                    }
                                    // not legal connection
                                    else
                                    {
                                        // delete if non-null
                                        if (m_style.OriginalWire != null)
                                        {
                                            m_circuit.Disconnect(m_style.OriginalWire);
                                            m_selection.Remove(m_style.OriginalWire);
                                        }
                                    }
                                }, "Drag Connection");
                        }
                    }
                }

                Invalidate();
            }

            // Cleanup runs after every release, including clicks, pans and box selects, so drag
            // state never outlives a mouse-up.
            ShowElementControls();

            m_style.EndWireDrag();
            m_dragWire = null;
            m_isDraggingSelection = false;
            Cursor = Cursors.Arrow;

            base.OnMouseUp(e);
        }

        /// <summary>
        /// Ends any hover, as the control is no longer the focus</summary>
        /// <param name="e">Event arguments</param>
        protected override void OnMouseLeave(EventArgs e)
        {
            EndHover();
            m_style.EndWireDrag();
            base.OnMouseLeave(e);
        }

        /// <summary>
        /// Zooms graph in/out, where the zoom point is the same world point under the
        /// mouse in client coordinates. This is done by first converting the client
        /// coordinates into world coordinates and then pan zooming again so that the
        /// client point does not move under the mouse.</summary>
        /// <param name="e">Mouse event arguments</param>
        protected override void OnMouseWheel(MouseEventArgs e)
        {
            // Zoom keeps the world point under the cursor fixed. The world point is found from the
            // old Pan and Zoom, and Pan is solved again after zooming. Each 120-unit wheel notch
            // scales by 1.1, for example Zoom 1.0 becomes 1.1, or 0.9 for a notch the other way.
            // The range is limited by MaxZoom, which the constructor sets.
            Invalidate();

            // Get position in world coordinates
            PointF p = new PointF(
                (e.X - Pan.X) / Zoom,
                (e.Y - Pan.Y) / Zoom);

            // Adjust zoom
            Zoom *= 1.0f + (e.Delta / 1200.0f);

            // Update so zoom point is still the same world point under the mouse (in client coords)
            Pan = new Point(
                (int)(e.X - p.X * Zoom),
                (int)(e.Y - p.Y * Zoom));
            base.OnMouseWheel(e);
        }

        /// <summary>
        /// Adjusts object position while a panning is going on, if the cursor is not
        /// otherwise holding on any element</summary>
        protected override void OnAutoPan()
        {
            // During autopan the dragged elements are moved again, so they stay under the cursor
            // while the view scrolls.
            if (m_isDraggingSelection)
            {
                OffsetSelection();
                Invalidate();
            }
        }

        /// <summary>
        /// Shows elements' controls, for example, a label field</summary>
        protected override void OnPan()
        {
            base.OnPan();
            if (!IsDragging)
            {
                ShowElementControls();
            }
        }

        /// <summary>
        /// Shows elements' controls, for example, a label field</summary>
        protected override void OnZoom()
        {
            base.OnZoom();
            if (!IsDragging)
            {
                ShowElementControls();
            }
        }

        /// <summary>
        /// Draws this circuit as well as any wire being dragged around</summary>
        /// <param name="e">Event arguments</param>
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);

            var xform = Transform;
            if (m_style.DrawGrid)
            {
                RectangleF clientRect = ClientRectangle;
                RectangleF userRect = GdiUtil.InverseTransform(xform, clientRect);
                Color gridColor = m_style.GridColor;
                ChartUtil.DrawHorizontalGrid(
                    xform, userRect,
                    m_style.VerticalGridSpacing, gridColor, e.Graphics);
                ChartUtil.DrawVerticalGrid(
                    xform, userRect,
                    m_style.HorizontalGridSpacing, gridColor, e.Graphics);
            }

            // The grid is drawn first in client space. The circuit is then drawn in world space,
            // with the clip rectangle changed to world coordinates to match.
            e.Graphics.Transform = xform;

            // Clip around clip rect
            Rectangle clip = e.ClipRectangle;
            clip = GdiUtil.InverseTransform(e.Graphics.Transform, clip);
            e.Graphics.SetClip(clip);

            // Anti-alias circuit graphics
            e.Graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
            e.Graphics.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;

            m_style.DrawCircuit(m_circuit.Elements, m_selection, e.Graphics);
        }

        private void circuit_ObjectInserted(Object sender, ItemInsertedEventArgs<ICircuitObject> e)
        {
            var element = e.Item as IElement;
            if (element != null)
            {
                // New elements are snapped to the grid when inserted, when snapping is on.
                element.Position = SnapToGrid(element.Position);

                var xf = Transform;
                using (Graphics g = CreateGraphics())
                {
                    // Element control bounds come in world units and are changed to client pixels
                    // with the current Transform.
                    Rectangle clientRect = m_style.GetElementControlBounds(element, g);
                    // convert to screen coordinates
                    clientRect = GdiUtil.Transform(xf, clientRect);
                    Control control = element.Type.GetElementControl(clientRect);
                    if (control != null)
                    {
                        control.Anchor = AnchorStyles.Top | AnchorStyles.Left;
                        control.Dock = DockStyle.None;
                        control.Enabled = m_elementControlsEnabled;

                        Controls.Add(control);
                        m_elementControls.Add(element, control);
                    }
                }
            }
            Invalidate();
        }

        private void circuit_ObjectRemoved(Object sender, ItemRemovedEventArgs<ICircuitObject> e)
        {
            EndHover();
            EndInput();

            var element = e.Item as IElement;
            if (element != null)
            {
                // Only elements can own a control, so removed wires change nothing but the
                // repaint.
                Control control = null;
                m_elementControls.TryGetValue(element, out control);
                if (control != null)
                {
                    m_elementControls.Remove(element);
                    Controls.Remove(control);
                }
            }
            Invalidate();
        }

        private void circuit_ObjectChanged(Object sender, Pridaren.Editors.Models.ItemChangedEventArgs<ICircuitObject> e)
        {
            EndHover();
            EndInput();

            var element = e.NewItem as IElement;
            if (element != null)
            {
                Control control = null;
                m_elementControls.TryGetValue(element, out control);
                if (control != null)
                {
                    var xf = Transform;
                    using (Graphics g = CreateGraphics())
                    {
                        Rectangle clientRect = m_style.GetElementControlBounds(element, g);
                        // convert to screen coordinates
                        clientRect = GdiUtil.Transform(xf, clientRect);
                        control.Bounds = clientRect;
                    }
                }
            }
            Invalidate();
        }

        private void circuit_Reloaded(Object sender, EventArgs e)
        {
            Reload();
        }

        private void selection_SelectionChanged(object sender, EventArgs e)
        {
            EndHover();
            Invalidate();
        }

        private void style_Redraw(object sender, EventArgs e)
        {
            EndHover();
            Invalidate();
        }

        /// <summary>
        /// Fires once, 500 ms after the hovered object or part last changed. A hover already shown
        /// is ended first. An element is reported with its pin, and anything else is reported as a
        /// wire.
        /// </summary>
        private void hoverTimer_Tick(object sender, EventArgs e)
        {
            EndHover();
            if (m_hoverObject != null)
            {
                m_startHover = true;
                if (m_hoverObject is IElement)
                {
                    OnElementHover(new HoverEventArgs<IElement, IPin>(m_hoverElement, m_hoverPin));
                }
                else
                {
                    OnWireHover(new HoverEventArgs<IWire, Object>(m_hoverWire, null));
                }
            }
        }

        // moves elements by the amount they were dragged, plus offset addition.
        // The offset addition is for autopan and snap to grid
        private void OffsetSelection()
        {
            // Offset since mouse-down in client pixels. It is divided by Zoom below to get world
            // units, then snapped. Positions are always rebuilt from the saved
            // m_dragElementPositions, not accumulated, so repeated moves and autopan ticks do not
            // add up rounding error. For example, a 40 px drag at Zoom 2 moves elements by 20
            // world units.
            Point dragPoint = CurrentPoint;
            var offset = new Point(
                dragPoint.X - FirstPoint.X,
                CurrentPoint.Y - FirstPoint.Y);
            // Relies on the selection snapshot having the same order and length as when
            // m_dragElementPositions was filled in OnMouseDown.
            IElement[] draggedElements = m_selection.GetSnapshot<IElement>();

            // move elements to new positions
            for (int j = 0; j < draggedElements.Length; j++)
            {
                var draggedElement = draggedElements[j];
                Point p = m_dragElementPositions[j];
                Point q = new Point(
                    p.X + (int)(offset.X / Zoom),
                    p.Y + (int)(offset.Y / Zoom));
                draggedElement.Position = SnapToGrid(q);
            }
        }

        /// <summary>
        /// Pan is reset before framing, so FrameSelection starts from a known origin. Controls of
        /// the previous load are removed, then one child control is created for each element that
        /// provides one. They are created with empty
        /// bounds, and ShowElementControls then sizes them.
        /// </summary>
        private void Reload()
        {
            // reset to current circuit
            m_circuit = m_circuitDocument.Circuit;
            EndHover();
            EndInput();

            Pan = new Point(0, 0);

            // remove controls from the previous load
            foreach (Control oldControl in m_elementControls.Values)
                Controls.Remove(oldControl);
            m_elementControls.Clear();

            // add control for each element
            Control control;
            foreach (IElement element in m_circuit.Elements)
            {
                control = element.Type.GetElementControl(new Rectangle());
                if (control != null)
                {
                    control.Anchor = AnchorStyles.Top | AnchorStyles.Left;
                    control.Dock = DockStyle.None;
                    control.Enabled = m_elementControlsEnabled;
                    Controls.Add(control);
                    m_elementControls.Add(element, control);
                }
            }

            // zoom to fit
            FrameSelection();
            ShowElementControls();
            Invalidate();
        }

        /// <summary>
        /// Places and shows every element control at the current pan and zoom. It is called after
        /// pan and zoom and on mouse-up.
        /// </summary>
        private void ShowElementControls()
        {
            using (Graphics g = CreateGraphics())
            {
                var xform = Transform;
                foreach (IElement element in m_circuit.Elements)
                {
                    Control control = null;
                    m_elementControls.TryGetValue(element, out control);
                    if (control != null)
                    {
                        Rectangle clientRect = m_style.GetElementControlBounds(element, g);
                        clientRect = GdiUtil.Transform(xform, clientRect);
                        control.Bounds = clientRect;
                        control.Show();
                    }
                }
            }
        }

        /// <summary>
        /// While panning or dragging, each visible control is captured to a bitmap, which becomes
        /// the element type's Image, and then hidden. This lets the circuit drawing show the
        /// control's image in its place while the layout changes. Each call makes a new Bitmap for
        /// every visible control.
        /// </summary>
        private void HideElementControls()
        {
            using (Graphics g = CreateGraphics())
            {
                foreach (IElement element in m_circuit.Elements)
                {
                    Control control = null;
                    m_elementControls.TryGetValue(element, out control);
                    if (control != null && control.Visible)
                    {
                        var size = control.Size;
                        var bitmap = new Bitmap(size.Width, size.Height, g);
                        control.DrawToBitmap(bitmap, new Rectangle(0, 0, size.Width, size.Height));

                        element.Type.Image = bitmap;
                        control.Hide();
                    }
                }
            }
        }

        private bool IsDragOverInput()
        {
            return m_pickedElement != null && m_pickedInput != null;
        }

        private bool IsDragOverOutput()
        {
            return m_pickedElement != null && m_pickedOutput != null;
        }

        private bool IsDragOverLegalInput()
        {
            if (!IsDragOverInput())
                return false;

            return IsDragOverLegalInput(m_dragWire, m_pickedElement, m_pickedInput);
        }

        private bool IsDragOverLegalOutput()
        {
            if (!IsDragOverOutput())
                return false;
            return IsDragOverLegalOutput(m_dragWire, m_pickedElement, m_pickedOutput);
        }

        private void EndHover()
        {
            if (m_startHover)
            {
                m_startHover = false;
                OnStopHover(EventArgs.Empty);
            }

            // stop the timer
            m_hoverTimer.Stop();
        }

        private void EndInput()
        {
            if (m_wireControl != null)
            {
                CloseControl(m_wireControl);
                m_wireControl = null;
            }
        }

        // properly closes the passed in control
        private void CloseControl(Control control)
        {
            // this removes the text editbox
            control.Hide();
            Controls.Remove(control);
            // release any system resources
            control.Dispose();
        }

        private IEnumerable<ICircuitObject> Elements
        {
            get
            {
                foreach (var element in m_circuit.Elements)
                {
                    yield return element;
                }
            }
        }

        private IEnumerable<ICircuitObject> Wires
        {
            get
            {
                foreach (var wire in m_circuit.Wires)
                {
                    yield return wire;
                }
            }
        }

        /// <summary>
        /// Scores a candidate for arrow-key navigation: returns a squared distance, smaller meaning
        /// nearer, or int.MaxValue when the target is not ahead in the arrow direction or lies
        /// outside the widening cone. Each arrow is mapped onto one frame, where "dist" grows in
        /// the arrow direction and "left/right" is the orthogonal extent, so the tests after the
        /// switch serve all four arrows. Any key other than the four arrows throws
        /// ArgumentException.
        /// </summary>
        private int CalculateDistance(Rectangle startRect, Keys arrow, Rectangle targetRect)
        {
            int checkLeft, checkRight, arrowSignedStartDist,
                targetLeft, targetRight, arrowSignedTargetDistSmaller, arrowSignedTargetDistBigger;
            switch (arrow)
            {
                case Keys.Up:
                    checkLeft = startRect.Left;
                    checkRight = startRect.Right;
                    //invert values in y direction
                    arrowSignedStartDist = -startRect.Top;
                    targetLeft = targetRect.Left;
                    targetRight = targetRect.Right;

                    arrowSignedTargetDistSmaller = -targetRect.Bottom;
                    arrowSignedTargetDistBigger = -targetRect.Top;
                    break;
                case Keys.Right:
                    checkLeft = startRect.Top;
                    checkRight = startRect.Bottom;
                    arrowSignedStartDist = startRect.Right;
                    targetLeft = targetRect.Top;
                    targetRight = targetRect.Bottom;

                    arrowSignedTargetDistSmaller = targetRect.Left;
                    arrowSignedTargetDistBigger = targetRect.Right;
                    break;
                case Keys.Down:
                    checkLeft = startRect.Left;
                    checkRight = startRect.Right;
                    arrowSignedStartDist = startRect.Bottom;
                    targetLeft = targetRect.Left;
                    targetRight = targetRect.Right;

                    arrowSignedTargetDistSmaller = targetRect.Top;
                    arrowSignedTargetDistBigger = targetRect.Bottom;
                    break;
                case Keys.Left:
                    checkLeft = startRect.Top;
                    checkRight = startRect.Bottom;
                    //invert values in x direction
                    arrowSignedStartDist = -startRect.Left;
                    targetLeft = targetRect.Top;
                    targetRight = targetRect.Bottom;

                    arrowSignedTargetDistSmaller = -targetRect.Right;
                    arrowSignedTargetDistBigger = -targetRect.Left;
                    break;
                default:
                    throw new ArgumentException("'arrow' must be a single arrow key");
            }

            // check height
            if (arrowSignedStartDist > arrowSignedTargetDistSmaller) return int.MaxValue;

            // check width
            int factorLeft = arrowSignedTargetDistBigger - arrowSignedStartDist;

            // Reject targets that fall outside the cone on either side.
            if (targetRight < (checkLeft - factorLeft) || targetLeft > (checkRight + factorLeft)) return int.MaxValue;

            // take distance from start to target
            int arrowSignedDist = arrowSignedTargetDistSmaller - arrowSignedStartDist;
            // distance in horizontal direction (positive, negative or 0)
            if (targetRight < checkLeft)
            {
                int orthDist = checkLeft - targetRight;
                // only use the hypothenuse
                return orthDist * orthDist + arrowSignedDist * arrowSignedDist;
            }
            if (targetLeft > checkRight)
            {
                int orthDist = targetLeft - checkRight;
                // only use the hypothenuse
                return orthDist * orthDist + arrowSignedDist * arrowSignedDist;
            }
            // An orthogonally overlapping target scores only on the axis gap, so it beats an
            // offset target at the same depth.
            return arrowSignedDist * arrowSignedDist;
        }

        // An "ethereal" DisplayWire used while dragging a user wire
        private class DragWire : IWire
        {
            public DragWire(IWire wire)
            {
                m_outputElement = wire.OutputElement;
                m_outputPin = wire.OutputPin;
                m_inputElement = wire.InputElement;
                m_inputPin = wire.InputPin;
                m_label = wire.Label;
            }

            public DragWire(IElement element, IPin pin, bool fromOutput)
            {
                if (fromOutput)
                {
                    m_outputElement = element;
                    m_outputPin = pin;
                }
                else
                {
                    m_inputElement = element;
                    m_inputPin = pin;
                }
            }

            public IElement OutputElement
            {
                get { return m_outputElement; }
                set { m_outputElement = value; }
            }

            public IPin OutputPin
            {
                get { return m_outputPin; }
                set { m_outputPin = value; }
            }

            public IElement InputElement
            {
                get { return m_inputElement; }
                set { m_inputElement = value; }
            }

            public IPin InputPin
            {
                get { return m_inputPin; }
                set { m_inputPin = value; }
            }

            public string Label
            {
                get { return m_label; }
                set { m_label = value; }
            }

            private IElement m_outputElement;
            private IPin m_outputPin;
            private IElement m_inputElement;
            private IPin m_inputPin;
            private string m_label;
        }

        /// <summary>
        /// Stands in when CircuitDocument is set to null. It has no elements or wires and one
        /// static Selection shared by all instances. Connect and Disconnect always throw, so
        /// dropping is turned off while it is in use.
        /// </summary>
        private class EmptyCircuit : ICircuitDocument, ICircuit
        {
            #region ICircuitDocument Members

            public ICircuit Circuit
            {
                get { return this; }
            }

            public Selection<ICircuitObject> Selection
            {
                get { return s_selection; }
            }

            public void DoLogicalCommand(System.Threading.ThreadStart command, string name)
            {
                // No handlers are attached to this object's events. The checks only read the
                // events so that each declaration is used, and the method returns without running
                // the command.
                if (ObjectInserted == null)
                    return;
                if (ObjectRemoved == null)
                    return;
                if (ObjectChanged == null)
                    return;
                if (Reloaded == null)
                    return;
                throw new InvalidOperationException("Can't get here");
            }

            public event EventHandler<ItemInsertedEventArgs<ICircuitObject>> ObjectInserted;
            public event EventHandler<ItemRemovedEventArgs<ICircuitObject>> ObjectRemoved;
            public event EventHandler<Pridaren.Editors.Models.ItemChangedEventArgs<ICircuitObject>> ObjectChanged;
            public event EventHandler Reloaded;

            #endregion

            #region ICircuit Members 

            public IList<IElement> Elements
            {
                get { return s_elements; }
            }

            public IList<IWire> Wires
            {
                get { return s_wires; }
            }

            public IWire Connect(IElement outputElement, IPin outputPin, IElement inputElement, IPin inputPin)
            {
                throw new InvalidOperationException("Can't get here");
            }

            public void Disconnect(IWire wire)
            {
                throw new InvalidOperationException("Can't get here");
            }
            #endregion

            private static IElement[] s_elements = new IElement[0];
            private static IWire[] s_wires = new IWire[0];

            private static Selection<ICircuitObject> s_selection = new Selection<ICircuitObject>();
        }

        private Dictionary<IElement, Control> m_elementControls = new Dictionary<IElement, Control>();

        private ICircuitDocument m_circuitDocument;
        private ICircuit m_circuit;
        private Selection<ICircuitObject> m_selection;
        private CircuitStyle m_style;
        private Point[] m_dragElementPositions;
        private Rectangle m_dragRect;
        private DragWire m_dragWire;
        private IElement m_pickedElement;
        private IPin m_pickedInput;
        private IPin m_pickedOutput;
        private IWire m_pickedWire;

        // to prevent having to create and destroy this constantly on a mouse-hover
        // only create it initially, and then start and stop it as needed
        private Timer m_hoverTimer;
        private bool m_startHover;
        private IElement m_hoverElement;
        private IPin m_hoverPin;
        private IWire m_hoverWire;
        private Object m_hoverObject;
        private Object m_hoverPart;

        private Control m_wireControl;     // control is used for editing wire values
        private bool m_isDraggingSelection;
        private bool m_dragWireFromOutput;
        private bool m_wireControlsEnabled = false;        // preference for wire controls
        private bool m_elementControlsEnabled = false;     // preference for element controls

        private bool m_allowFanOut = true;
        private bool m_noSelfConnections = false;
        private bool m_allowFanIn = false;
    }
}

/*
 * Shows a scene in an OpenGL view and turns the mouse into picks and manipulator drags. Drawing
 * and picking each push the view's RenderState onto the scene's state stack and pop it in a
 * finally block, so the stack stays balanced if a pass throws. A left press first asks PickAction
 * for manipulator hits. If there are any, that press, its moves and its release go to the
 * manipulator and no pick happens. Otherwise the release picks by point, or by rectangle once the
 * mouse has moved more than three pixels, and hands the nearest-first hits to Picked.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Pridaren.Graphics;
using Pridaren.Graphics.OpenGL;
using Pridaren.VectorMath;

namespace Pridaren.Dom.Rendering
{
    /// <summary>The objects a click or a drawn rectangle picked.</summary>
    public class PickEventArgs : EventArgs
    {
        public PickEventArgs(HitRecord[] hitArray, bool multiSelect)
        {
            HitArray = hitArray;
            MultiSelect = multiSelect;
        }

        public HitRecord[] HitArray { get; private set; }

        /// <summary>True for a rectangle, which picks all the objects inside it.</summary>
        public bool MultiSelect { get; private set; }
    }

    /// <summary>The manipulator a view is dragging.</summary>
    public class ManipulatorEventArgs : EventArgs
    {
        public ManipulatorEventArgs(IManipulator manipulator)
        {
            Manipulator = manipulator;
        }

        public IManipulator Manipulator { get; private set; }
    }

    /// <summary>
    /// A 3D view of a scene. It draws the scene from its camera with its RenderState; a left
    /// click (or a drawn rectangle) picks and raises Picking and then Picked; pressing on the
    /// manipulator that is set drags it (OnHit, OnDrag, OnEndDrag, with the view's x and y from
    /// -1 to 1) and raises ManipulatorStart, ManipulatorUpdate and ManipulatorEnd.
    /// </summary>
    public class DesignControl : CanvasControl3D
    {
        public DesignControl(Scene scene)
        {
            m_scene = scene;
            // Both actions share one guardian, which is initialized once, below, for both.
            m_renderAction = new RenderAction(m_guardian);
            m_pickAction = new PickAction(m_guardian);
            RenderStateGuardianUtils.InitRenderStateGuardian(m_guardian);
            RenderState = new RenderState();
        }

        public event EventHandler Picking;
        public event EventHandler<PickEventArgs> Picked;
        public event EventHandler<ManipulatorEventArgs> ManipulatorStart;
        public event EventHandler<ManipulatorEventArgs> ManipulatorUpdate;
        public event EventHandler<ManipulatorEventArgs> ManipulatorEnd;

        /// <summary>Whether any view is dragging a manipulator.</summary>
        public static bool IsManipulating { get; private set; }

        public Scene Scene { get { return m_scene; } }
        public RenderState RenderState { get; set; }
        public PickAction PickAction { get { return m_pickAction; } }

        /// <summary>Whether the mouse has moved far enough since it was pressed to be a drag.</summary>
        public bool DragOverThreshold { get { return m_dragOverThreshold; } }

        /// <summary>Set by a manipulator to ignore the rest of the drag.</summary>
        public bool DragCancelled { get; set; }

        public void SetManipulatorNode(IManipulator manipulator, SceneNode node, Matrix4F parentToLocal)
        {
            m_manipulator = manipulator;
            m_manipulatorNode = node;
            m_manipulatorParentToLocal = parentToLocal;
        }

        /// <summary>Forgets the manipulator and the last pick (the scene is being emptied).</summary>
        public void Clear()
        {
            SetManipulatorNode(null, null, new Matrix4F());
            m_manipulatorHits = null;
            m_pickAction.Clear();
            Invalidate();
        }

        protected override void Render()
        {
            // The render action's viewport is taken from the control's size on every frame, while
            // the pick action's size is set in OnResize.
            m_renderAction.ViewportWidth = Width;
            m_renderAction.ViewportHeight = Height;
            m_scene.StateStack.Push(RenderState);
            try
            {
                // Constraints are ticked just before the scene is dispatched, while the view's
                // state is pushed.
                m_scene.ConstraintManager.Tick();
                m_renderAction.Dispatch(m_scene, Camera);
            }
            finally
            {
                m_scene.StateStack.Pop();
            }
        }

        protected override void OnResize(EventArgs e)
        {
            // Picks map pixels through these sizes, so they must match the control after each
            // resize.
            m_pickAction.ViewportWidth = Width;
            m_pickAction.ViewportHeight = Height;
            base.OnResize(e);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            Focus();
            m_downPoint = e.Location;
            // Every press resets the drag threshold and the cancellation, whatever the button or
            // mode, so state from an earlier drag can't leak into this one.
            m_dragOverThreshold = false;
            DragCancelled = false;
            if (IsDraggingCamera || e.Button != MouseButtons.Left || m_manipulator == null)
                return;
            // The context is made current because manipulator picking draws in OpenGL selection
            // mode.
            MakeCurrent();
            m_scene.StateStack.Push(RenderState);
            try
            {
                m_manipulatorHits = m_pickAction.PickManipulators(Camera, e.X, e.Y, m_scene);
            }
            finally
            {
                m_scene.StateStack.Pop();
            }
            // With no manipulator under the cursor, IsManipulating stays false and the release
            // falls through to an ordinary pick.
            if (m_manipulatorHits.Length == 0)
                return;
            // IsManipulating is static, so a drag in one view is seen by all views; only the view
            // holding m_manipulatorHits moves or ends it.
            IsManipulating = true;
            m_manipulator.OnHit(m_manipulatorHits, NdcX(e.X), NdcY(e.Y), m_pickAction, Camera);
            if (ManipulatorStart != null)
                ManipulatorStart(this, new ManipulatorEventArgs(m_manipulator));
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if ((e.Button & MouseButtons.Left) == 0 || IsDraggingCamera)
                return;
            // Past three pixels on either axis the press counts as a drag; for example, a press at
            // (100,100) and a move to (104,101) qualifies, and the release will then pick by
            // rectangle.
            if (Math.Abs(e.X - m_downPoint.X) > DragThreshold || Math.Abs(e.Y - m_downPoint.Y) > DragThreshold)
                m_dragOverThreshold = true;
            // DragCancelled only stops further OnDrag calls; the release still reaches OnEndDrag.
            if (IsManipulating && m_manipulatorHits != null && !DragCancelled)
            {
                m_manipulator.OnDrag(m_manipulatorHits, NdcX(e.X), NdcY(e.Y), m_pickAction, Camera);
                if (ManipulatorUpdate != null)
                    ManipulatorUpdate(this, new ManipulatorEventArgs(m_manipulator));
                Invalidate();
            }
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            // Read before the base call, so the release is judged by the camera state the drag
            // had.
            bool cameraDrag = IsDraggingCamera;
            base.OnMouseUp(e);
            // A release that ends a manipulator drag returns early and never picks.
            if (IsManipulating && m_manipulatorHits != null)
            {
                m_manipulator.OnEndDrag(m_manipulatorHits, NdcX(e.X), NdcY(e.Y), m_pickAction, Camera);
                IsManipulating = false;
                m_manipulatorHits = null;
                if (ManipulatorEnd != null)
                    ManipulatorEnd(this, new ManipulatorEventArgs(m_manipulator));
                Invalidate();
                return;
            }
            if (cameraDrag || e.Button != MouseButtons.Left)
                return;
            // Picking is raised before the new pick runs.
            if (Picking != null)
                Picking(this, EventArgs.Empty);
            MakeCurrent();
            m_scene.StateStack.Push(RenderState);
            HitRecord[] hits;
            try
            {
                if (m_dragOverThreshold)
                {
                    // Min and max normalize the rectangle for any drag direction: a press at
                    // (100,80) released at (40,120) gives left 40, top 80, right 100, bottom 120.
                    Rectangle rectangle = Rectangle.FromLTRB(Math.Min(m_downPoint.X, e.X), Math.Min(m_downPoint.Y, e.Y),
                        Math.Max(m_downPoint.X, e.X), Math.Max(m_downPoint.Y, e.Y));
                    m_pickAction.Intersect(Camera, rectangle, m_scene);
                }
                else
                {
                    Vec3F hitPoint = new Vec3F();
                    m_pickAction.Intersect(Camera, e.X, e.Y, m_scene, ref hitPoint);
                }
                // Sorted, so the hits come nearest first.
                hits = m_pickAction.GetHits(true);
            }
            finally
            {
                m_scene.StateStack.Pop();
            }
            // The same threshold flag that chose the rectangle pick is passed as MultiSelect.
            if (Picked != null)
                Picked(this, new PickEventArgs(hits, m_dragOverThreshold));
            Invalidate();
        }

        /// <summary>
        /// Maps pixel x to -1 at the left edge and 1 at the right: with Width 800, x 200 gives
        /// 400/800 - 1 = -0.5; the Max keeps a zero width from dividing by zero.
        /// </summary>
        private float NdcX(int x) { return 2f * x / Math.Max(1, Width) - 1; }
        /// <summary>
        /// Y is flipped so the top edge is 1: with Height 600, y 150 gives 1 - 300/600 = 0.5.
        /// </summary>
        private float NdcY(int y) { return 1 - 2f * y / Math.Max(1, Height); }

        private const int DragThreshold = 3;
        private readonly Scene m_scene;
        private readonly RenderStateGuardian m_guardian = new RenderStateGuardian();
        private readonly RenderAction m_renderAction;
        private readonly PickAction m_pickAction;
        private IManipulator m_manipulator;
        private SceneNode m_manipulatorNode;
        private Matrix4F m_manipulatorParentToLocal;
        /// <summary>
        /// The manipulator hits of the current press; it is non-null only between a press that hit
        /// a manipulator and its release.
        /// </summary>
        private HitRecord[] m_manipulatorHits;
        private Point m_downPoint;
        private bool m_dragOverThreshold;
    }
}

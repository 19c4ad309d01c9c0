/*
 * Scale gizmo: draws three axis lines with cube handles plus a camera-facing square, lets the user
 * pick them, and turns mouse drags into scale factors for the selected objects. All state is
 * static, so every instance shares it. Bind fills the context and s_nodes. OnHit records the start
 * ray, the gizmo frame and the nodes' original scales. Each OnDrag computes s_scale and multiplies
 * the saved scales by it inside one recorder command, and OnEndDrag resets. OnHit must come before
 * OnDrag because OnDrag reads s_ray0, s_scales and s_globalTransfrorm.
 */
using System;
using System.Collections.Generic;

using Tao.OpenGl;

using Sce.Atf;
using Pridaren.VectorMath;
using Pridaren.Graphics;
using Pridaren.Graphics.OpenGL;

using Pridaren.Dom;
using Pridaren.Collections;
using Pridaren.Dom.Rendering;
using Pridaren.Dom.Editors;
using Pridaren.Games.Viewers;
using Pridaren.Editors.Commands;

namespace Pridaren.Games.Editors
{
    /// <summary>
    /// Manipulator for performing scale operations with the mouse</summary>
    public class ScaleManipulator : RenderObject, IEditorManipulator
    {
        /// <summary>
        /// Current per-axis drag factor, where (1,1,1) means no change; the axis renderers also
        /// read it, so the gizmo stretches while dragging.
        /// </summary>
        private static Vec3F s_scale = new Vec3F(1, 1, 1);
        /// <summary>
        /// Fraction of the half view height that one axis spans on screen; used by CalcAxisLengths.
        /// </summary>
        private static float s_axisRatio = 0.25f;
        private static DomEditorContext s_context;
        private static IRenderableView s_renderableView;
        private static ISnapSettings s_snapSettings;
        /// <summary>
        /// Selection roots collected by Bind; the gizmo is drawn at the last one.
        /// </summary>
        private static List<IRenderableNode> s_nodes = new List<IRenderableNode>();
        /// <summary>
        /// Scales of s_nodes captured at OnHit, in the same order; ScaleNodes pairs the two lists
        /// by index, so s_nodes must not change between hit and drag.
        /// </summary>
        private static List<Vec3F> s_scales = new List<Vec3F>();
        /// <summary>
        /// Gizmo frame frozen at OnHit so the drag is measured against a fixed origin and axes.
        /// </summary>
        private static Matrix4F s_globalTransfrorm;
        /// <summary>
        /// Mouse ray at the moment of the hit; each drag position is compared against it, not
        /// against the previous drag step.
        /// </summary>
        private static Ray3F s_ray0;
        /// <summary>
        /// Pick name of the grabbed control: 1, 2, 3 for the X, Y, Z axes and 4 for the free
        /// square.
        /// </summary>
        private static uint s_controlHit;
        private static bool s_cancelDrag;
        /// <summary>
        /// Set when any selected node has the UniformScale flag; handles are then hidden and all
        /// three components are forced equal.
        /// </summary>
        private static bool s_isUniformScaling = false;
        /// <summary>
        /// True only while ScaleNodes runs its command, so the cancel handler reacts only to this
        /// manipulator's own commands.
        /// </summary>
        private static bool s_doingLogicalCommand = false;

        /// <summary>
        /// Checks if this ScaleManipulator can be attached to a DomObject</summary>
        /// <param name="obj">Object to check</param>
        /// <returns>True iff the DomObject can accept this ScaleManipulator</returns>
        protected override bool CanAttach(DomObject obj)
        {
            // Attaches only when the renderable node has the Scale bit in its TransformationType.
            IRenderableNode renderNode = As<IRenderableNode>();
            return renderNode != null && (renderNode.TransformationType & TransformationTypes.Scale) != 0;
        }

        /// <summary>
        /// Traverses the scene for rendering. Override to render anything other that just the sub-graph.</summary>
        /// <param name="graphPath">The path in the scene graph to the current node</param>
        /// <param name="action">The IRenderAction instance</param>
        /// <param name="camera">The camera being used for rendering</param>
        /// <param name="traverseList">Output of BuildTraverseList</param>
        /// <returns>Graph traverse state after the call</returns>
        public override TraverseState Traverse(Stack<SceneNode> graphPath, IRenderAction action, Camera camera, ICollection<TraverseNode> traverseList)
        {
            // The gizmo belongs to the last bound node; -1 means nothing is bound, so traversal
            // continues without drawing.
            int index = GetManipulatorIndex();
            if (index < 0)
                return TraverseState.Continue;

            if (!s_nodes[index].Visible)
                return TraverseState.PruneChildren;

            // Smooth pass draws the axis lines and free square; Render picks what to draw from the
            // RenderMode bits. The Z buffer is off so the gizmo shows through scene geometry.
            RenderState renderState = new RenderState();
            renderState.RenderMode = RenderMode.Smooth | RenderMode.DisableZBuffer;
            TraverseNode traverseNode = new TraverseNode(action.RenderObject, action.TopMatrix, graphPath, renderState);
            traverseList.Add(traverseNode);

            // The wireframe pass only draws handles, which uniform scaling hides anyway, so it is
            // not queued.
            if (!s_isUniformScaling)
            {
                RenderState renderState1 = new RenderState();
                renderState1.RenderMode = RenderMode.Wireframe | RenderMode.DisableZBuffer;
                TraverseNode traverseNode1 = new TraverseNode(action.RenderObject, action.TopMatrix, graphPath, renderState1);
                traverseList.Add(traverseNode1);
            }

            return TraverseState.Continue;
        }

        /// <summary>
        /// Releases this object's transform</summary>
        public override void Release()
        {
            // Clear unsubscribes from the recorder and empties the shared node list before the
            // base release.
            Clear();
            base.Release();
        }

        /// <summary>
        /// Draws an instance of this object</summary>
        /// <param name="graphPath">The path to this object from the scene root</param>
        /// <param name="state">The render state</param>
        /// <param name="action">A collection of related objects necessary for drawing</param>
        /// <param name="camera">The camera being used for drawing</param>
        protected override void Render(Pridaren.Dom.Rendering.SceneNode[] graphPath, Pridaren.Graphics.RenderState state, IRenderAction action, Camera camera)
        {
            // Places the gizmo at the node's snap-from point and sizes the axes to keep a constant
            // screen size.
            Matrix4F transform = CalcGlobalMatrix(action.TopMatrix);
            float scaleX, scaleY, scaleZ;
            CalcAxisLengths(camera, transform, out scaleX, out scaleY, out scaleZ);

            Gl.glPushMatrix();
            Util3D.glMultMatrixf(transform);

            if ((state.RenderMode & RenderMode.Smooth) != 0)
            {
                Gl.glColor3f(1, 1, 1);
                RenderXAxis(scaleX);
                RenderYAxis(scaleY);
                RenderZAxis(scaleZ);
                // The square's half-size is one seventh of the X axis length; 2 is the OpenGL
                // value of GL_LINE_LOOP, so here it is outlined, while picking fills it as
                // GL_POLYGON.
                RenderFreeRect(camera, transform, scaleX / 7, 2);

            }
            if ((state.RenderMode & RenderMode.Wireframe) != 0)
            {
                RenderXHandle(scaleX);
                RenderYHandle(scaleY);
                RenderZHandle(scaleZ);
            }

            Gl.glPopMatrix();
        }

        /// <summary>
        /// PickDispatch is intended for internal use only.  It should be not be used by external
        /// scripts and tools</summary>
        /// <param name="graphPath">The path in the scene graph to the current node</param>
        /// <param name="state">The render state</param>
        /// <param name="action">A collection of related objects necessary for drawing</param>
        /// <param name="camera">The camera being used for drawing</param>
        public virtual void PickDispatch(Pridaren.Dom.Rendering.SceneNode[] graphPath, Pridaren.Graphics.RenderState state, Pridaren.Dom.Rendering.IRenderAction action, Pridaren.Graphics.Camera camera)
        {
            Matrix4F transform = CalcGlobalMatrix(action.TopMatrix);
            float scaleX, scaleY, scaleZ;
            CalcAxisLengths(camera, transform, out scaleX, out scaleY, out scaleZ);

            // The state is committed before drawing because picking draws through raw GL calls.
            action.RenderStateGuardian.Commit(state);
            Gl.glPushMatrix();
            Util3D.glMultMatrixf(transform);

            // Names 1 to 3 tag the X, Y and Z controls; OnHit reads them back from
            // RenderObjectData[0].
            Gl.glPushName(1);
            Gl.glBegin(Gl.GL_TRIANGLES);
            Gl.glVertex3f(scaleX / 3, 0, 0);
            Gl.glVertex3f(scaleX, 0, 0);
            Gl.glVertex3f(scaleX / 3, 0, 0);
            Gl.glEnd();
            RenderXHandle(scaleX);
            Gl.glPopName();

            Gl.glPushName(2);
            Gl.glBegin(Gl.GL_TRIANGLES);
            Gl.glVertex3f(0, scaleY / 3, 0);
            Gl.glVertex3f(0, scaleY, 0);
            Gl.glVertex3f(0, scaleY / 3, 0);
            Gl.glEnd();
            RenderYHandle(scaleY);
            Gl.glPopName();

            Gl.glPushName(3);
            Gl.glBegin(Gl.GL_TRIANGLES);
            Gl.glVertex3f(0, 0, scaleZ / 3);
            Gl.glVertex3f(0, 0, scaleZ / 3);
            Gl.glVertex3f(0, 0, scaleZ);
            Gl.glEnd();
            RenderZHandle(scaleZ);
            Gl.glPopName();

            // The free square is drawn after the pop because RenderFreeRect loads its own
            // camera-space matrix.
            Gl.glPopMatrix();

            // Name 4 covers the filled square, so a click anywhere inside it hits the free
            // control.
            Gl.glPushName(4);
            RenderFreeRect(camera, transform, scaleX / 7, Gl.GL_POLYGON);
            Gl.glPopName();
        }

        /// <summary>
        /// Determine whether this RenderObject should have a graph node created by the GraphBuilder.
        /// False means it is owned by a DomObject and will be built by its DomNodeAdapter</summary>
        public override bool CreateByGraphBuilder
        {
            get { return false; }
        }

        #region IHitDispatcher Members
        /// <summary>
        /// Indicates that control has been hit using the mouse</summary>
        /// <param name="hits">List of object hit</param>
        /// <param name="x">x-coordinate of mouse</param>
        /// <param name="y">y-coordinate of mouse</param>
        /// <param name="action">A collection of related objects necessary for drawing</param>
        /// <param name="camera">Camera being used for drawing</param>
        public virtual void OnHit(HitRecord[] hits, float x, float y,
            IRenderAction action, Camera camera)
        {
            // Resetting the factor and snapshotting the scales makes every drag step relative to
            // the originals rather than compounding.
            s_scale = new Vec3F(1, 1, 1);
            SaveScales();
            // Requires at least one hit; the first hit's transform defines the frozen gizmo frame.
            s_globalTransfrorm = CalcGlobalMatrix(hits[0].Transform);
            s_ray0 = TransformUtils.CreateRay(x, y, camera);

            // Defaults to the first hit's name, but the loop lets 4 win whenever any hit carries
            // it, so the free square takes priority over axes behind it.
            s_controlHit = hits[0].RenderObjectData[0];

            foreach (HitRecord hit in hits)
            {
                if (hit.RenderObjectData[0] == 4)
                {
                    s_controlHit = 4;
                }
            }
        }

        /// <summary>
        /// Performs drag operation. Mouse has been moved while control has been 'hit'</summary>
        /// <param name="hits">List of object hit</param>
        /// <param name="x">x-coordinate of mouse</param>
        /// <param name="y">y-coordinate of mouse</param>
        /// <param name="action">A collection of related objects necessary for drawing</param>
        /// <param name="camera">Camera being used for drawing</param>
        public virtual void OnDrag(HitRecord[] hits, float x, float y,
            IRenderAction action, Camera camera)
        {
            // After a cancelled command, the rest of the drag is ignored until OnEndDrag clears
            // the flag.
            if (s_cancelDrag)
                return;

            if (s_context == null || s_globalTransfrorm == null)
                return;

            float p1, p2;
            float uniformScale = 1;
            Matrix4F axisWorldTransformation = new Matrix4F();
            // Axes and origin are the gizmo frame multiplied by the view matrix; the drag math
            // below works in this frame.
            axisWorldTransformation.Mul(s_globalTransfrorm, camera.ViewMatrix);

            float scaleX, scaleY, scaleZ;
            CalcAxisLengths(camera, s_globalTransfrorm, out scaleX, out scaleY, out scaleZ);

            Ray3F ray = TransformUtils.CreateRay(x, y, camera);

            Vec3F xAxis = axisWorldTransformation.XAxis;
            Vec3F yAxis = axisWorldTransformation.YAxis;
            Vec3F zAxis = axisWorldTransformation.ZAxis;
            Vec3F origin = axisWorldTransformation.Translation;

            switch (s_controlHit)
            {
                // X drag: both rays are cut with a plane through the origin containing X, whose
                // normal is Y or Z, whichever the start ray is more aligned with, so the cut does
                // not graze. The motion is projected onto X and divided by the axis length.
                // Example: scaleX 2 and a move of 1 along X give 1.5; a move of -2 gives 0, and
                // further moves give a negative factor.
                case 1:
                    p1 = Math.Abs(Vec3F.Dot(s_ray0.Direction, yAxis));
                    p2 = Math.Abs(Vec3F.Dot(s_ray0.Direction, zAxis));
                    Vec3F planeNormal1 = (p1 > p2) ? yAxis : zAxis;
                    Vec3F startPt1 = s_ray0.IntersectPlane(planeNormal1, -Vec3F.Dot(planeNormal1, origin));
                    Vec3F endPt1 = ray.IntersectPlane(planeNormal1, -Vec3F.Dot(planeNormal1, origin));
                    float distance1 = Vec3F.Dot(xAxis, (endPt1 - startPt1));
                    s_scale.X = 1 + distance1 / scaleX;
                    uniformScale = s_scale.X;
                    break;

                // Same as the X case, with the plane normal chosen from Z or X.
                case 2:
                    p1 = Math.Abs(Vec3F.Dot(s_ray0.Direction, zAxis));
                    p2 = Math.Abs(Vec3F.Dot(s_ray0.Direction, xAxis));
                    Vec3F planeNormal2 = (p1 > p2) ? zAxis : xAxis;
                    Vec3F startPt2 = s_ray0.IntersectPlane(planeNormal2, -Vec3F.Dot(planeNormal2, origin));
                    Vec3F endPt2 = ray.IntersectPlane(planeNormal2, -Vec3F.Dot(planeNormal2, origin));
                    float distance2 = Vec3F.Dot(yAxis, (endPt2 - startPt2));
                    s_scale.Y = 1 + distance2 / scaleY;
                    uniformScale = s_scale.Y;
                    break;

                // Same as the X case, with the plane normal chosen from X or Y.
                case 3:
                    p1 = Math.Abs(Vec3F.Dot(s_ray0.Direction, xAxis));
                    p2 = Math.Abs(Vec3F.Dot(s_ray0.Direction, yAxis));
                    Vec3F planeNormal3 = (p1 > p2) ? xAxis : yAxis;
                    Vec3F startPt3 = s_ray0.IntersectPlane(planeNormal3, -Vec3F.Dot(planeNormal3, origin));
                    Vec3F endPt3 = ray.IntersectPlane(planeNormal3, -Vec3F.Dot(planeNormal3, origin));
                    float distance3 = Vec3F.Dot(zAxis, (endPt3 - startPt3));
                    s_scale.Z = 1 + distance3 / scaleZ;
                    uniformScale = s_scale.Z;
                    break;

                case 4:
                    Vec3F planeNormal4 = new Vec3F(0, 0, 1);
                    Vec3F startPt4 = s_ray0.IntersectPlane(planeNormal4, -origin.Z);
                    Vec3F endPt4 = ray.IntersectPlane(planeNormal4, -origin.Z);
                    // Free square: only horizontal motion on the plane z = origin.Z counts. Each
                    // axis gets the same distance divided by its own length. Example: scaleX 2,
                    // scaleY 4 and distance 1 give X 1.5 and Y 1.25.
                    float distance4 = endPt4.X - startPt4.X;

                    s_scale.X = 1 + distance4 / scaleX;
                    s_scale.Y = 1 + distance4 / scaleY;
                    s_scale.Z = 1 + distance4 / scaleZ;
                    uniformScale = s_scale.X;
                    break;

                // Other names leave s_scale as it is, and ScaleNodes still runs with it.
                default:
                    break;
            }

            // In uniform mode, the component from the grabbed control is copied to all three axes.
            if (s_isUniformScaling)
            {
                s_scale = new Vec3F(uniformScale, uniformScale, uniformScale);
            }

            // Applies the total factor for this drag position to the saved scales.
            ScaleNodes(s_scale);
        }

        /// <summary>
        /// Called after drag is finished</summary>
        /// <param name="hits">List of object hit</param>
        /// <param name="x">x-coordinate of mouse</param>
        /// <param name="y">y-coordinate of mouse</param>
        /// <param name="action">A collection of related objects necessary for drawing</param>
        /// <param name="camera">Camera being used for drawing</param>
        public virtual void OnEndDrag(HitRecord[] hits, float x, float y,
            IRenderAction action, Camera camera)
        {
            // Back to (1,1,1) so the axes render at rest length; clears the cancel flag for the
            // next drag.
            s_scale = new Vec3F(1, 1, 1);
            s_cancelDrag = false;
        }
        #endregion

        #region IEditorManipulator Members
        /// <summary>
        /// Binds specified manipulator to input and output objects of active DomEditor</summary>
        /// <param name="editor">DomEditor to bind to</param>
        public virtual void Bind(DomEditor editor)
        {
            // Clear first, so a repeated Bind does not subscribe twice or keep old nodes.
            Clear();
            if (editor == null)
                return;

            s_context = editor.Context;
            s_renderableView = editor as IRenderableView;
            s_snapSettings = editor as ISnapSettings;

            // Without a context or an IRenderableView the node list stays empty, and the gizmo is
            // neither drawn nor dragged.
            if (s_context == null || s_renderableView == null)
                return;

            // Removed again in Clear.
            s_context.Recorder.CommandCancelled += Recorder_CommandCancelled;

            s_isUniformScaling = false;
            // One uniform node makes the whole gizmo uniform. A renderable node without the Scale
            // bit ends Bind before any node is collected, so the gizmo stays hidden.
            foreach (Path<DomObject> path in editor.Context.Selection)
            {
                IRenderableNode renderableNode = path.Last.CreateInterface<IRenderableNode>();
                if (renderableNode != null)
                {
                    if ((renderableNode.TransformationType & TransformationTypes.UniformScale) != 0)
                    {
                        s_isUniformScaling = true;
                    }

                    if ((renderableNode.TransformationType & TransformationTypes.Scale) == 0)
                    {
                        return;
                    }
                }
            }

            // Only selection roots are collected, so a selected descendant of another selected
            // object is not scaled on its own.
            IList<DomObject> roots = DomObject.GetRootDomObjects(editor.Context.Selection);
            foreach (DomObject root in roots)
            {
                IRenderableNode renderableNode = root.CreateInterface<IRenderableNode>();
                if (renderableNode != null)
                    s_nodes.Add(renderableNode);
            }
        }

        /// <summary>
        /// Acts only while ScaleNodes is inside its command. It stops this drag and also marks the
        /// view's active control as cancelled.
        /// </summary>
        private void Recorder_CommandCancelled(object sender, EventArgs e)
        {
            if (s_doingLogicalCommand) {
                s_cancelDrag = true;
                if (s_renderableView.ActiveControl != null)
                    s_renderableView.ActiveControl.DragCancelled = true;
            }
        }

        /// <summary>
        /// Snapshot in s_nodes order so index i of both lists refers to the same node.
        /// </summary>
        private void SaveScales()
        {
            s_scales.Clear();
            foreach (IRenderableNode node in s_nodes)
                s_scales.Add(node.Scale);
        }

        /// <summary>
        /// Wraps all node updates in one recorder command named Localization.Scale. Example: saved
        /// (2,1,1) with change (1.5,1,1) gives (3,1,1). The finally block clears the flag even if
        /// the command throws.
        /// </summary>
        private void ScaleNodes(Vec3F scaleChange)
        {
            try
            {
                s_doingLogicalCommand = true;
                s_context.Recorder.DoLogicalCommand(
                    () =>
                    {
                        for (int i = 0; i < s_nodes.Count; i++)
                            s_nodes[i].Scale = Vec3F.Mul(s_scales[i], scaleChange);
                    },
                    Localization.Scale);
            }
            finally
            {
                s_doingLogicalCommand = false;
            }
        }
        #endregion

        /// <summary>
        /// Finds the world length that spans half the view height at the gizmo's depth. Ortho uses
        /// half the frustum height. Perspective negates the view-space Z translation to get a
        /// positive depth and multiplies it by tan(fovY/2). The result is scaled by s_axisRatio and
        /// divided by each transformed axis length to cancel the object's own scale. Example: depth
        /// 10 and fovY 90 degrees give 10, then 2.5 for an axis of length 1.
        /// </summary>
        private void CalcAxisLengths(Camera camera, Matrix4F globalTransform, out float s1, out float s2, out float s3)
        {
            float z;
            Matrix4F mat = new Matrix4F();
            mat.Mul(globalTransform, camera.ViewMatrix);
            if (camera.Frustum.IsOrtho)
                z = (camera.Frustum.Top - camera.Frustum.Bottom) / 2;
            else
                z = -mat.ZTranslation * (float)Math.Tan(camera.Frustum.FovY / 2);
            s1 = s_axisRatio * z / mat.XAxis.Length;
            s2 = s_axisRatio * z / mat.YAxis.Length;
            s3 = s_axisRatio * z / mat.ZAxis.Length;
        }

        /// <summary>
        /// Abs keeps the line on the positive side even when the drag factor turns negative.
        /// </summary>
        private void RenderXAxis(float s)
        {
            Gl.glBegin(Gl.GL_LINES);

            Gl.glVertex3f(0, 0, 0);
            Gl.glVertex3f(Math.Abs(s * s_scale.X), 0, 0);

            Gl.glEnd();
        }

        /// <summary>
        /// Solid red cube at the axis tip, sized a tenth of the axis length; skipped in uniform
        /// mode.
        /// </summary>
        private void RenderXHandle(float s)
        {
            if (s_isUniformScaling)
                return;

            float xScale = Math.Abs(s * s_scale.X);
            Gl.glColor3f(1, 0, 0);
            Gl.glPushMatrix();
            Gl.glTranslatef(xScale, 0, 0);
            Util3D.DrawCube(s / 10, Util3D.RenderStyle.Solid);
            Gl.glPopMatrix();
        }

        /// <summary>
        /// Y counterpart of RenderXAxis.
        /// </summary>
        private void RenderYAxis(float s)
        {
            Gl.glBegin(Gl.GL_LINES);

            Gl.glVertex3f(0, 0, 0);
            Gl.glVertex3f(0, Math.Abs(s * s_scale.Y), 0);

            Gl.glEnd();
        }

        /// <summary>
        /// Green Y counterpart of RenderXHandle.
        /// </summary>
        private void RenderYHandle(float s)
        {
            if (s_isUniformScaling)
                return;

            float yScale = Math.Abs(s * s_scale.Y);
            Gl.glColor3f(0, 1, 0);
            Gl.glPushMatrix();
            Gl.glTranslatef(0, yScale, 0);
            Util3D.DrawCube(s / 10, Util3D.RenderStyle.Solid);
            Gl.glPopMatrix();
        }

        /// <summary>
        /// Z counterpart of RenderXAxis.
        /// </summary>
        private void RenderZAxis(float s)
        {
            Gl.glBegin(Gl.GL_LINES);

            Gl.glVertex3f(0, 0, 0);
            Gl.glVertex3f(0, 0, Math.Abs(s * s_scale.Z));

            Gl.glEnd();
        }

        /// <summary>
        /// Blue Z counterpart of RenderXHandle.
        /// </summary>
        private void RenderZHandle(float s)
        {
            if (s_isUniformScaling)
                return;

            float zScale = Math.Abs(s * s_scale.Z);
            Gl.glColor3f(0, 0, 1);
            Gl.glPushMatrix();
            Gl.glTranslatef(0, 0, zScale);
            Util3D.DrawCube(s / 10, Util3D.RenderStyle.Solid);
            Gl.glPopMatrix();
        }

        /// <summary>
        /// Keeps only the translation of the object-to-view matrix and loads it in place of the
        /// modelview. The square is therefore centred on the gizmo and lies in the view plane,
        /// whatever the object's rotation or scale.
        /// </summary>
        private void RenderFreeRect(Camera camera, Matrix4F transform, float s, int primType)
        {
            Matrix4F cameraMat = new Matrix4F();
            cameraMat.Mul(transform, camera.ViewMatrix);
            cameraMat.Set(cameraMat.Translation);
            Gl.glPushMatrix();
            Gl.glLoadIdentity();
            Util3D.glMultMatrixf(cameraMat);

            Gl.glColor3f(1, 1, 0);
            Gl.glBegin(primType);
            Gl.glVertex3f(s, -s, 0);
            Gl.glVertex3f(s, s, 0);
            Gl.glVertex3f(-s, s, 0);
            Gl.glVertex3f(-s, -s, 0);

            Gl.glEnd();
            Gl.glPopMatrix();
        }
        
        /// <summary>
        /// Offsets the parent matrix by the last node's snap-from point. That point is computed
        /// from the snap mode (BoundingBoxCenter when the editor lacks ISnapSettings), the view's
        /// axis system and the node's ScalePivot. The product is then normalized in place.
        /// </summary>
        private Matrix4F CalcGlobalMatrix(Matrix4F parent)
        {
            int index = GetManipulatorIndex();
            if (index < 0)
                return parent;

            Vec3F snapFrom = TransformUtils.CalcSnapFromOffset(s_nodes[index], s_snapSettings != null ? s_snapSettings.SnapFrom : SnapFromMode.BoundingBoxCenter, s_renderableView.AxisSystem, s_nodes[index].ScalePivot);
            Matrix4F globalMat = new Matrix4F(snapFrom);
            Matrix4F manipTransform = new Matrix4F(parent);
            manipTransform.Mul(parent, globalMat);
            manipTransform.Normalize(manipTransform);
            return manipTransform;
        }

        /// <summary>
        /// Last bound node, or -1 when none; shared by all instances because s_nodes is static.
        /// </summary>
        private static int GetManipulatorIndex()
        {
            return s_nodes.Count - 1;
        }

        /// <summary>
        /// Unsubscribes only while a context is held. s_scales and s_isUniformScaling are not reset
        /// here; OnHit and Bind set them again.
        /// </summary>
        private void Clear()
        {
            if (s_context != null)
            {
                s_context.Recorder.CommandCancelled -= Recorder_CommandCancelled;
                s_context = null;
            }
            s_renderableView = null;
            s_cancelDrag = false;
            s_snapSettings = null;
            s_nodes.Clear();
        }
    }
}

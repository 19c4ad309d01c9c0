using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;

using Sce.Atf;
using Pridaren.Graphics;
using Pridaren.Graphics.OpenGL;
using Pridaren.VectorMath;

using Pridaren.Dom;
using Pridaren.Dom.Editors;
using Pridaren.Dom.Rendering;
using Pridaren.Editors.Commands;
using Pridaren.Games.Viewers;

using Tao.OpenGl;

namespace Pridaren.Games.Editors
{
    /// <summary>
    /// Implements RotateManipulator for IRenderableNodes</summary>
    public class RotateManipulator : RenderObject, IEditorManipulator
    {
        protected override bool CanAttach(DomObject obj)
        {
            IRenderableNode node = As<IRenderableNode>();
            return node != null && (node.TransformationType & TransformationTypes.Rotation) != 0;
        }

        /// <summary>
        /// Traverses the node's scene graph</summary>
        /// <param name="graphPath">Node's path through scene graph</param>
        /// <param name="action">Context in which to traverse</param>
        /// <param name="camera">View camera</param>
        /// <param name="traverseList">List of traverse nodes that the traversal appends to</param>
        /// <returns>Traverse state</returns>
        public override TraverseState Traverse(Stack<SceneNode> graphPath, IRenderAction action, Camera camera, ICollection<TraverseNode> traverseList)
        {
            // The gizmo follows the first selected root; when it is hidden the manipulator adds
            // nothing and children are traversed as usual.
            if (!s_nodes[0].Visible)
                return TraverseState.Children;

            RenderState arcState = new RenderState();
            arcState.RenderMode = RenderMode.Smooth | RenderMode.SolidColor | RenderMode.DisableZBuffer;
            // The rings draw without depth testing so that scene geometry never hides them.
            traverseList.Add(new TraverseNode(this, action.TopMatrix, graphPath, arcState));

            // A second wireframe pass is added only while dragging; Render tells the two passes
            // apart by their render mode flags.
            if (s_drawGhost)
            {
                // add translucent ghost
                RenderState ghostState = new RenderState();
                ghostState.RenderMode = RenderMode.Wireframe | RenderMode.Alpha | RenderMode.DisableZBuffer | RenderMode.CullBackFace;
                ghostState.SolidColor = new Vec4F(0.5f, 0.5f, 0.5f, 0.3f);
                traverseList.Add(new TraverseNode(this, action.TopMatrix, graphPath, ghostState));
            }

            return TraverseState.HandledChildren;
        }

        /// <summary>
        /// Releases all the resources used by the RotateManipulator</summary>
        public override void Release()
        {
            Clear();
            base.Release();
        }

        /// <summary>
        /// Renders the arcs</summary>
        /// <param name="graphPath">The path to the node relative to the root</param>
        /// <param name="state">Render state</param>
        /// <param name="action">Context in which to render</param>
        /// <param name="camera">View camera</param>
        protected override void Render(SceneNode[] graphPath, RenderState state, IRenderAction action, Camera camera)
        {
            Matrix4F arcToView = new Matrix4F(action.TopMatrix);
            Matrix4F translationPivot = new Matrix4F();
            translationPivot.Set(s_nodes[0].RotatePivot);
            arcToView.Mul(translationPivot, arcToView);
            // Orthonormalizing removes the node's scale so the rings stay circles of the computed
            // size.
            arcToView.OrthoNormalize(arcToView);

            float desiredSize;
            float distanceInPixels;
            TransformUtils.CalcWorldDimensions(camera, arcToView, out distanceInPixels, out desiredSize);
            // CalcWorldDimensions gives a world size for a fixed screen size at this distance;
            // dividing by 8 sets the ring radius so the gizmo keeps its screen size when zooming.
            float scale = desiredSize / 8.0f;

            bool smoothRenderMode = (state.RenderMode & RenderMode.Smooth) != 0;
            if (smoothRenderMode)
                RenderArcs(camera, scale, arcToView, false);

            bool wireframeRenderMode = (state.RenderMode & RenderMode.Wireframe) != 0;
            if (s_drawGhost)
            {
                if (wireframeRenderMode)
                {
                    RenderGhost(s_v0, s_v1, scale, s_axis0);
                    RenderDeltaAngle(camera, scale, arcToView, s_v0, s_v1, s_axis0);
                }
            }
        }

        /// <summary>
        /// For scene's pick mode. Renders the manipulator's pickable geometry for mouse picking</summary>
        /// <param name="graphPath">The path to the node relative to the scene's root</param>
        /// <param name="state">Render state</param>
        /// <param name="action">Context in which to render</param>
        /// <param name="camera">View camera</param>
        public virtual void PickDispatch(SceneNode[] graphPath, RenderState state, IRenderAction action, Camera camera)
        {
            Matrix4F arcToView = new Matrix4F(action.TopMatrix);
            Matrix4F translationPivot = new Matrix4F();
            translationPivot.Set(s_nodes[0].RotatePivot);
            arcToView.Mul(translationPivot, arcToView);
            arcToView.OrthoNormalize(arcToView);

            float desiredSize;
            float distanceInPixels;
            TransformUtils.CalcWorldDimensions(camera, arcToView, out distanceInPixels, out desiredSize);
            float scale = desiredSize / 8.0f;

            RenderArcs(camera, scale, arcToView, true);
        }

        public override bool CreateByGraphBuilder
        {
            get { return false; }
        }

        /// <summary>
        /// Called by renderable view's base class after finding nearest hit record in mouse down event</summary>
        /// <param name="hits">Hit records</param>
        /// <param name="x">Mouse x pos in pixels</param>
        /// <param name="y">Mouse y pos in pixels</param>
        /// <param name="action">Context in which to render</param>
        /// <param name="camera">View camera</param>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods")] // training bug where not all definitions of camera are checked correctly
        public virtual void OnHit(HitRecord[] hits, float x, float y, IRenderAction action, Camera camera)
        {
            // The pivot is folded into the start matrices so that the rings and the ghost center
            // on RotatePivot and not on the node origin.
            s_g0 = new Matrix4F(hits[0].Transform);
            s_l0 = new Matrix4F(s_nodes[0].Transform);
            Matrix4F translationPivot = new Matrix4F();
            translationPivot.Set(s_nodes[0].RotatePivot);
            s_g0.Mul(translationPivot, s_g0);
            s_l0.Mul(translationPivot, s_l0);
            s_l0.OrthoNormalize(s_l0);
            s_g0.OrthoNormalize(s_g0);
            s_w0.Mul(s_g0, camera.ViewMatrix);
            // The start vector is taken before s_drawGhost is set, so the ghost never draws with a
            // stale v0 from a previous drag.
            s_v0 = Intersect(hits[0], x, y, camera, s_w0);
            s_drawGhost = true;

            // Rotations are saved at mouse down so every later drag step is relative to this
            // state.
            SaveRotations();

            switch (hits[0].RenderObjectData[0])
            {
                case AXIS_X:
                    s_axis0 = new Vec3F(1, 0, 0);
                    break;
                case AXIS_Y:
                    s_axis0 = new Vec3F(0, 1, 0);
                    break;
                case AXIS_Z:
                    s_axis0 = new Vec3F(0, 0, 1);
                    break;
                case 4:     // outer arc
                    // The translation is cleared so that only the rotation of the inverse view
                    // transform is applied, turning the view direction into a local axis.
                    Matrix4F inverseW0 = new Matrix4F();
                    inverseW0.Invert(s_w0);
                    inverseW0.Translation = Vec3F.ZeroVector;
                    s_axis0 = new Vec3F(0, 0, 1);
                    inverseW0.Transform(s_axis0, out s_axis0);
                    break;
            }
        }

        /// <summary>
        /// Called by renderable view's base class with mouse drag events</summary>
        /// <param name="hits">Hit records</param>
        /// <param name="x">Mouse x pos in pixels</param>
        /// <param name="y">Mouse y pos in pixels</param>
        /// <param name="action">Context in which to render</param>
        /// <param name="camera">View camera</param>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods")] // training bug where not all definitions of camera are checked correctly
        public virtual void OnDrag(HitRecord[] hits, float x, float y, IRenderAction action, Camera camera)
        {
            if (s_cancelDrag || s_context == null)
                return;

            s_v1 = Intersect(hits[0], x, y, camera, s_w0);
            Matrix4F deltaMat = new Matrix4F();
            switch (hits[0].RenderObjectData[0])
            {
                case AXIS_X:
                    float theta = CalcAngle(s_v0, s_v1, new Vec3F(1, 0, 0), SnapAngle);
                    deltaMat.RotX(theta);
                    break;
                case AXIS_Y:
                    float phi = CalcAngle(s_v0, s_v1, new Vec3F(0, 1, 0), SnapAngle);
                    deltaMat.RotY(phi);
                    break;
                case AXIS_Z:
                    float psi = CalcAngle(s_v0, s_v1, new Vec3F(0, 0, 1), SnapAngle);
                    deltaMat.RotZ(psi);
                    break;
                case 4:     // outer arc
                    // The outer ring's angle is negated because s_axis0 here is the view Z axis
                    // taken back into local space, and a positive angle measured about that axis
                    // turns opposite to the drag shown on screen.
                    var angle = -CalcAngle(s_v0, s_v1, s_axis0, SnapAngle);
                    deltaMat.Set(new AngleAxisF(angle, s_axis0));
                    break;
            }

            try
            {
                // The flag is set only while the recorder runs the command, so
                // Recorder_CommandCancelled reacts to cancels of this drag and ignores other
                // commands.
                s_doingLogicalCommand = true;
                // Each drag event runs inside a logical command; the rotation is always recomputed
                // from the saved start, so the undo entry holds the total change since mouse down.
                s_context.Recorder.DoLogicalCommand(
                    () =>
                        {
                            RotateNodes(deltaMat);
                        }                    
                    , Localization.Rotate);
            }
            finally
            {
                s_doingLogicalCommand = false;
            }
        }

        /// <summary>
        /// Called by renderable view's base class after mouse up event</summary>
        /// <param name="hits">Hit records</param>
        /// <param name="x">Mouse x pos in pixels</param>
        /// <param name="y">Mouse y pos in pixels</param>
        /// <param name="action">Context in which to render</param>
        /// <param name="camera">View camera</param>
        public virtual void OnEndDrag(HitRecord[] hits, float x, float y, IRenderAction action, Camera camera)
        {
            s_rotations = null;
            s_drawGhost = false;
            s_cancelDrag = false;
        }

        /// <summary>
        /// Binds the DomEditor to the rotate manipulator</summary>
        /// <param name="editor">Renderable view</param>
        public virtual void Bind(DomEditor editor)
        {
            // Rebinding first detaches the previous context and clears the old node list.
            Clear();
            if (editor == null)
                return;
            s_renderableView = editor as IRenderableView;       // store interface to renderable view
            s_context = editor.Context;
            if (s_context == null)
                return;

            s_context.Recorder.CommandCancelled += Recorder_CommandCancelled;

            // Only root objects of the selection are rotated, so a child is not turned twice
            // through its parent.
            IList<DomObject> roots = DomObject.GetRootDomObjects(editor.Context.Selection);
            foreach (DomObject root in roots)
            {
                var node = root.CreateInterface<IRenderableNode>();
                if (node != null)
                    s_nodes.Add(node);
            }
        }

        private void Recorder_CommandCancelled(object sender, EventArgs e)
        {
            // A cancel during this drag stops later OnDrag updates until OnEndDrag resets
            // s_cancelDrag, and tells the active control to drop the drag.
            if (s_doingLogicalCommand)
            {
                s_cancelDrag = true;
                if (s_renderableView.ActiveControl != null)
                    s_renderableView.ActiveControl.DragCancelled = true;
            }
        }

        /// <summary>
        /// Snap angle in radians</summary>
        [DefaultValue((float)(Math.PI / 36))] // 5 degrees
        [SuppressMessage("Microsoft.Security", "CA2104:DoNotDeclareReadOnlyMutableReferenceTypes", Justification = "Intended to be exposed")]
        static public float SnapAngle { get { return s_snapAngle; } set { s_snapAngle = value; } }

        private void SaveRotations()
        {
            s_rotations = new List<Vec3F>();
            foreach (IRenderableNode node in s_nodes)
                s_rotations.Add(node.Rotation);
        }

        private void RotateNodes(Matrix4F rot)
        {
            // A drag that arrives without OnHit having saved rotations, or after OnEndDrag,
            // changes nothing.
            if (s_rotations == null)
                return;

            // Both bounds are checked because s_nodes can be cleared by Bind or Release while
            // s_rotations still holds the snapshot from the drag start.
            for (int i = 0; i < s_nodes.Count && i < s_rotations.Count; i++)
            {
                // Each drag step rebuilds the start orientation from the saved Euler angles and
                // applies the whole delta since mouse down, so steps do not add up and rounding
                // does not build up over a drag.
                Matrix4F m = new Matrix4F();
                m.RotX(s_rotations[i].X);

                Matrix4F temp = new Matrix4F();
                temp.RotY(s_rotations[i].Y);
                m.Mul(m, temp);

                temp.RotZ(s_rotations[i].Z);
                m.Mul(m, temp);

                // The delta is multiplied on the left of the start rotation matrix; swapping the
                // operands would rotate about the node's rotated axes instead.
                m.Mul(rot, m);
                float x, y, z;
                m.GetEulerAngles(out x, out y, out z);
                s_nodes[i].Rotation = new Vec3F(x, y, z);
            }
        }

        /// <summary>
        /// Renders the arcs</summary>
        /// <param name="camera">View camera</param>
        /// <param name="scale">Uniform scale to draw the manipulator</param>
        /// <param name="localTransform">Local to view transform</param>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods")] // training bug where not all definitions of camera are checked correctly
        private void RenderArcs(Camera camera, float scale, Matrix4F localTransform, bool picking)
        {
            Matrix4F localToView = new Matrix4F();
            // Both the scaled outer ring and the back face test need the gizmo's transform into
            // view space.
            localToView.Mul(localTransform, camera.ViewMatrix);

            if (picking)
                Gl.glPushName(RotManipBit); // outer arc

            Matrix4F localToWorldScale = new Matrix4F();
            // Only the translation is kept, so the two outer rings always face the screen whatever
            // the node's orientation.
            localToWorldScale.Translation = localToView.Translation;

            Gl.glPushMatrix();

            // Identity is loaded so the outer rings ignore the current modelview rotation and are
            // placed straight in view space.
            Gl.glLoadIdentity();
            Util3D.glMultMatrixf(localToWorldScale);
            Gl.glScalef(scale, scale, scale);
            RenderArc(Matrix4F.Identity, new Vec3F(0.5f, 0.5f, 0.5f));

            // The second ring is drawn 1.15 times larger, after the gray one at unit scale; this
            // yellow one is the ring the user grabs for view rotation.
            Gl.glScalef(1.15f, 1.15f, 1.15f);
            RenderArc(Matrix4F.Identity, new Vec3F(1, 1, 0));

            Gl.glPopMatrix();

            if (picking)
                Gl.glPopName();

            Gl.glPushMatrix();

            Util3D.glMultMatrixf(localTransform);
            Gl.glScalef(scale, scale, scale);

            // xy-arc
            Matrix4F matrix = new Matrix4F();
            if (picking) Gl.glPushName(AXIS_Z);
            RenderArc(matrix, new Vec3F(0, 0, 1), localToView);
            if (picking) Gl.glPopName();

            // yz-arc
            matrix.RotY(Math.PI / 2); 
            if (picking) Gl.glPushName(AXIS_X);
            RenderArc(matrix, new Vec3F(1, 0, 0), localToView);
            if (picking) Gl.glPopName();

            // zx-arcwe
            matrix.RotX(Math.PI / 2); 
            if (picking) Gl.glPushName(AXIS_Y);
            RenderArc(matrix, new Vec3F(0, 1, 0), localToView);
            if (picking) Gl.glPopName();

            Gl.glPopMatrix();
        }

        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods")] // training bug where not all definitions of camera are checked correctly
        private void RenderArc(Matrix4F L, Vec3F color, Matrix4F localToView)
        {
            Matrix4F xform = new Matrix4F(localToView);
            // The inverse of the arc to view rotation brings the view direction into the arc's
            // frame, so each segment can be tested against the side facing the camera.
            xform.Mul(L, xform);
            xform.Translation = Vec3F.ZeroVector;
            xform.Invert(xform);

            // cull back facing line segments
            Vec3F viewZVec = new Vec3F(0, 0, 1);
            xform.Transform(viewZVec, out viewZVec);

            Gl.glPushMatrix();

            Util3D.glMultMatrixf(L);
            Gl.glColor3f(color.X, color.Y, color.Z);

            for (int i = 0; i < s_arcVerts.Length / 3; i++)
            {
                int index0 = i * 3;
                int index1 = (i + 1) * 3;
                // The last segment wraps to the first vertex to close the circle.
                if (index1 >= s_arcVerts.Length)
                    index1 = 0;
                Vec3F v0 = new Vec3F(s_arcVerts[index0], s_arcVerts[index0 + 1], s_arcVerts[index0 + 2]);
                Vec3F v1 = new Vec3F(s_arcVerts[index1], s_arcVerts[index1 + 1], s_arcVerts[index1 + 2]);
                // A segment is drawn only when both ends are on the camera side; the -0.001 margin
                // keeps segments lying on the silhouette.
                if (Vec3F.Dot(v0, viewZVec) >= -0.001f && Vec3F.Dot(v1, viewZVec) >= -0.001f)
                {
                    Gl.glBegin(Gl.GL_LINES);
                    Gl.glVertex3f(s_arcVerts[index0], s_arcVerts[index0 + 1], s_arcVerts[index0 + 2]);
                    Gl.glVertex3f(s_arcVerts[index1], s_arcVerts[index1 + 1], s_arcVerts[index1 + 2]);
                    Gl.glEnd();
                }
            }

            Gl.glPopMatrix();
        }
        private void RenderArc(Matrix4F L, Vec3F color)
        {
            Gl.glPushMatrix();

            Util3D.glMultMatrixf(L);
            Gl.glColor3f(color.X, color.Y, color.Z);
            Gl.glEnableClientState(Gl.GL_VERTEX_ARRAY);
            Gl.glVertexPointer(3, Gl.GL_FLOAT, 0, s_arcVerts);
            Gl.glDrawArrays(Gl.GL_LINE_LOOP, 0, s_arcVerts.Length / 3);

            Gl.glPopMatrix();
        }

        private void RenderGhost(Vec3F v0, Vec3F v1, float scale, Vec3F axis)
        {
            const int n = 15;

            Gl.glPushMatrix();
            Util3D.glMultMatrixf(s_g0);
            Gl.glScalef(scale, scale, scale);
            // The ghost uses the raw angle with no snapping, so the wedge follows the mouse while
            // the text shows the snapped value.
            float theta = CalcAngle(v0, v1, axis, 0f);

            Matrix4F m = new Matrix4F();
            Gl.glColor4f(0.5f, 0.5f, 0.5f, 0.3f);
            Gl.glBegin(Gl.GL_POLYGON);
            Gl.glVertex3f(0, 0, 0);
            Vec3F vertex = new Vec3F();
            // n + 1 points along the arc from v0 make a fan of 15 wedge steps from the center.
            for (int i = 0; i <= n; i++)
            {
                m.Set(new AngleAxisF(theta / n * i, axis));
                m.Transform(v0, out vertex);
                Gl.glVertex3f(vertex.X, vertex.Y, vertex.Z);
            }
            Gl.glEnd();

            Gl.glColor4f(0.2f, 0.2f, 0.2f, 1.0f);
            Gl.glBegin(Gl.GL_LINES);
            Gl.glVertex3f(0, 0, 0);
            Gl.glVertex3f(v0.X, v0.Y, v0.Z);
            Gl.glVertex3f(0, 0, 0);
            Gl.glVertex3f(v1.X, v1.Y, v1.Z);
            Gl.glEnd();

            Gl.glPopMatrix();
        }

        /// <summary>
        /// Renders the delta angle text in the outer arc</summary>
        /// <param name="camera">View camera</param>
        /// <param name="scale">Uniform scale to draw the manipulator</param>
        /// <param name="localTransform">Local to view transform</param>
        /// <param name="v0">Initial hit point on the manipulator disk, normalized</param>
        /// <param name="v1">Final point on the manipulator disk, normalized</param>
        /// <param name="axis">Axis associated with rotation, in local coordinates</param>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods")] // training bug where not all definitions of camera are checked correctly
        private void RenderDeltaAngle(Camera camera, float scale, Matrix4F localTransform, Vec3F v0, Vec3F v1, Vec3F axis)
        {
            Matrix4F localToView = new Matrix4F();
            localToView.Mul(localTransform, camera.ViewMatrix);
            
            Matrix4F localToWorldScale = new Matrix4F();
            localToWorldScale.Translation = localToView.Translation;

            Gl.glPushMatrix();

            Gl.glLoadIdentity();
            Util3D.glMultMatrixf(localToWorldScale);

            Gl.glScalef(scale * 1.2f, scale * 1.2f, scale * 1.2f);
            // The text shows the snapped angle in whole degrees, so it matches the rotation that
            // is applied.
            float delta = CalcAngle(v0, v1, axis, s_snapAngle);

            Gl.glColor4f(1, 1, 0, 1);
            // The text is placed just above the gizmo center, at 1.2 times the scale, outside the
            // outer ring.
            Gl.glRasterPos3f(0, 1, 0);        
            string s = (delta * 180.0 / Math.PI).ToString("F0");
            OpenGlCore.DrawText(s);

            Gl.glPopMatrix();
        }

        /// <summary>
        /// Computes the intersection ray from the mouse pos with the manipulator's local plane</summary>
        /// <param name="hit">Hit record</param>
        /// <param name="x">Mouse x pos in pixels</param>
        /// <param name="y">Mouse y pos in pixels</param>
        /// <param name="camera">View camera</param>
        /// <param name="manipulatorToView">Manipulator to view transform</param>
        /// <returns>Vec3F intersection</returns>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods")] // training bug where not all definitions of camera are checked correctly
        private Vec3F Intersect(HitRecord hit, float x, float y, Camera camera, Matrix4F manipulatorToView)
        {
            Vec3F origin = manipulatorToView.Translation;
            Vec3F intersection = new Vec3F();
            Vec3F xAxis = manipulatorToView.XAxis;
            Vec3F yAxis = manipulatorToView.YAxis;
            Vec3F zAxis = manipulatorToView.ZAxis;

            Ray3F translationRay = camera.CreateRay(x, y);

            Vec3F worldHit = hit.WorldIntersection;
            camera.ViewMatrix.Transform(worldHit, out worldHit);
            // The ring radius is the distance from the gizmo center to the picked point in view
            // space, so dragging keeps to the ring size the user picked.
            float radius = (worldHit - origin).Length;
            switch (hit.RenderObjectData[0])
            {
                case AXIS_X:
                    intersection = IntersectArc(translationRay, xAxis, origin, radius);
                    break;
                case AXIS_Y:
                    intersection = IntersectArc(translationRay, yAxis, origin, radius);
                    break;
                case AXIS_Z:
                    intersection = IntersectArc(translationRay, zAxis, origin, radius);
                    break;
                case 4:         // outer arc
                    intersection = IntersectArc(translationRay, new Vec3F(0, 0, 1), origin, radius);
                    break;
            }

            // The hit is made relative to the gizmo center and turned into local space without
            // translation; after normalizing, only the direction on the ring is kept.
            intersection -= origin;
            // transform from view system to local system and find angle
            Matrix4F inverseManipToView = new Matrix4F();              
            inverseManipToView.Invert(manipulatorToView);
            inverseManipToView.Translation = Vec3F.ZeroVector;
            inverseManipToView.Transform(intersection, out intersection);
            intersection.Normalize();
            return intersection;
        }

        /// <summary>
        /// Intersects a ray with the arc</summary>
        /// <param name="ray">Ray</param>
        /// <param name="axis">Axis direction</param>
        /// <param name="origin">Ray origin</param>
        /// <param name="radius">Manipulator rotate ring radius</param>
        /// <returns>Vec3F world intersection with the plane of the manipulator closest to the ray</returns>
        private static Vec3F IntersectArc(Pridaren.VectorMath.Ray3F ray, Vec3F axis, Vec3F origin, float radius)
        {
            Vec3F worldIntersection = new Vec3F();
            Plane3F plane = new Plane3F(axis, origin);
            Vec3F nrmlizedRayOrigin = ray.Origin - origin;
            nrmlizedRayOrigin.Normalize();

            // When the eye looks at the ring's plane almost edge on (ray origin within about 7
            // degrees of the plane, since 0.12 is roughly the sine of that), the plane hit runs
            // far away or is lost; it then hits a plane facing the eye at ring radius and projects
            // that point back onto the ring plane.
            if (Math.Abs(Vec3F.Dot(nrmlizedRayOrigin, axis)) > 0.12f)
            {                
                ray.IntersectPlane(plane, out worldIntersection);
            }
            else
            {
                Vec3F vertex = origin + radius * nrmlizedRayOrigin;
                Plane3F p = new Plane3F(nrmlizedRayOrigin, vertex);
                ray.IntersectPlane(p, out worldIntersection);
                worldIntersection = plane.Project(worldIntersection);
            }
            return worldIntersection;
        }

        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods")]
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods")]
        private static float CalcAngle(Vec3F v0, Vec3F v1, Vec3F axis, float snapAngle)
        {
            // v0 and v1 are normalized, but float rounding can push their dot product slightly
            // past 1 or -1, where Math.Acos returns NaN; clamping keeps theta a number.
            float cosTheta = Vec3F.Dot(v0, v1);
            if (cosTheta > 1)
                cosTheta = 1;
            else if (cosTheta < -1)
                cosTheta = -1;
            float theta = (float)Math.Acos(cosTheta);
            // Acos only gives 0 to pi, so the sign comes from which side of the axis the cross
            // product points; a clockwise drag around the axis yields a negative angle.
            Vec3F cross = Vec3F.Cross(v0, v1);
            if (Vec3F.Dot(cross, axis) < 0)
                theta = -theta;

            // snap
            if (snapAngle > 0)
            {
                if (theta >= 0)
                {
                    // Rounds to the nearest multiple of snapAngle, half away from zero: with 5
                    // degrees, 7.4 degrees gives n = (7.4 + 2.5) / 5 = 1 and snaps to 5, while 7.6
                    // gives 2 and snaps to 10.
                    int n = (int)((theta + snapAngle * 0.5) / snapAngle);
                    theta = n * snapAngle;
                }
                else
                {
                    // Negative angles subtract the half step because the int cast truncates toward
                    // zero; -7.6 degrees gives (-7.6 - 2.5) / 5 = -2.02, so n = -2 and the result
                    // is -10, matching the positive case.
                    int n = (int)((theta - snapAngle * 0.5) / snapAngle);
                    theta = n * snapAngle;
                }
            }

            return theta;
        }

        #region private methods
        private void Clear()
        {
            if (s_context != null)
            {
                s_context.Recorder.CommandCancelled -= Recorder_CommandCancelled;
                s_context = null;
            }
            s_renderableView = null;
            s_cancelDrag = false;
            s_nodes.Clear();
        }
        #endregion

        #region private fields
        static RotateManipulator()
        {
            // The unit circle in the XY plane has 30 vertices 12 degrees apart, stored as x, y, z
            // triples; sine for x and cosine for y start it at (0, 1, 0).
            s_arcVerts = new float[30 * 3];     // unit circle
            for (int i = 0; i < 30; i++)
            {
                double angle = (Math.PI * 2 * i) / 30; // 30 interpolants       
                s_arcVerts[i * 3] = (float)(1.0 * Math.Sin(angle));
                s_arcVerts[i * 3 + 1] = (float)(1.0 * Math.Cos(angle));
                s_arcVerts[i * 3 + 2] = 0;
            }
        }

        private const int AXIS_X = 1;
        private const int AXIS_Y = 2;
        private const int AXIS_Z = 3;
        /// <summary>
        /// The outer rings share the pick name 4, which the hit switches match as "case 4".
        /// </summary>
        private const int RotManipBit = 4;
        
        private static Pridaren.Dom.Editors.DomEditorContext s_context;         // Used to determine if we can edit a selection in the tree or elsewhere
        private static bool s_drawGhost;        // inner arc ghost for initial and final positions
        private static Vec3F s_v1;              // the final inner arc vector
        private static Matrix4F s_w0 = new Matrix4F(); // the inner manipulator to view matrix with gizmo rotation pivot concatenated
        private static Matrix4F s_g0 = new Matrix4F(); // X-Z rotation gizmo's initial world matrix
        private static Matrix4F s_l0 = new Matrix4F(); // X-Z rotation gizmo's initial local matrix
        private static Vec3F s_v0;              // the initial inner arc vector
        private static float[] s_arcVerts = null; // unit circle
        private static bool s_cancelDrag;
        private static bool s_doingLogicalCommand;
        private static IRenderableView s_renderableView; 
        private static float s_snapAngle = (float)(Math.PI / 36); // default: 5 degrees
        private static List<IRenderableNode> s_nodes = new List<IRenderableNode>();
        private static List<Vec3F> s_rotations;
        private static Vec3F s_axis0;              // Manipulator axis 0 in local coordinates
        #endregion
    }
}

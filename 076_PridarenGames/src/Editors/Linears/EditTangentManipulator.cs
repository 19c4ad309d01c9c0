/*
 * Manipulator for one control point on a curve with more than two points. It draws, and exposes
 * for picking, two square handles at the spline control points on either side of the selected
 * point. Dragging a handle rewrites the point's two tangents. All state is static and shared by
 * every instance. Bind sets the editor, point and curve. OnHit stores the drag matrix, the chord
 * lengths and a drag plane. OnDrag intersects the mouse ray with that plane and records the new
 * tangents as an undoable command. So Bind must come before drawing, and OnHit before OnDrag.
 */
using System.Collections.Generic;
using Pridaren.Dom;
using Pridaren.Dom.Editors;
using Pridaren.Dom.Rendering;
using Pridaren.Graphics;
using Pridaren.Graphics.OpenGL;
using Pridaren.VectorMath;
using Pridaren.Games.Viewers;
using OpenGl = Tao.OpenGl.Gl;
using System.Windows.Forms;

namespace Pridaren.Games.Editors.Linears
{
    // allows user to edit the tangents of a curve by grabbing one of the surrounding anchors
    public class EditTangentManipulator : RenderObject, IEditorManipulator
    {
        protected override bool CanAttach(DomObject obj)
        {
            // s_point is static, so each CanAttach call overwrites the value shared by all
            // instances.
            s_point = As<IControlPoint>();
            ICurve curve = obj.Parent.CreateInterface<ICurve>();
            // Fewer than three points gives no three-point window for OnHit's chord and plane
            // setup.
            return (s_point != null && curve != null && curve.ControlPoints.Count > 2);
        }

        public override TraverseState Traverse(Stack<SceneNode> graphPath, IRenderAction action, Pridaren.Graphics.Camera camera, ICollection<TraverseNode> traverseList)
        {
            // Works on a copy so the action's own state stays unchanged, then forces yellow
            // wireframe drawing for this node.
            RenderState state = new RenderState(action.RenderState);
            state.RenderMode = RenderModes.DrawWireframe | RenderModes.DrawSelected;
            state.WireframeColor = new Vec4F(1,1,0,1);
            state.LineThickness = 1;
            TraverseNode node = new TraverseNode(
                this, action.TopMatrix, graphPath, state);
            traverseList.Add(node);
            return action.TraverseState;
        }

        public override void Release()
        {
            s_editor = null;
            base.Release();
        }

        /// <summary>
        /// For the selected point at index i, the incoming handle is the third control point of
        /// spline segment i-1 and the outgoing handle is the second control point of segment i.
        /// Handles are width/70 in size, so they scale with the world size CalcWorldDimensions
        /// reports. At an end point, the missing side stays at the point's own translation, so the
        /// tangent line runs from the point to the one handle.
        /// </summary>
        protected override void Render(SceneNode[] graphPath, RenderState state, IRenderAction action, Pridaren.Graphics.Camera camera)
        {
            OpenGl.glColor3f(1,1,0);
            for(int i=0; i<s_curve.ControlPoints.Count; ++i)
            {
                IControlPoint p = s_curve.ControlPoints[i];
                if (p == s_point)
                {
                    float width, height;
                    TransformUtils.CalcWorldDimensions(camera, action.TopMatrix, out width, out height);
                    Matrix4F O = new Matrix4F();
                    // O subtracts the point's translation from a curve-space position and then
                    // applies the top matrix. W also applies the view matrix, which RenderHandle
                    // uses to place squares in view space.
                    O.Mul(Matrix4F.CreateTranslation(-p.Translation), action.TopMatrix);
                    Matrix4F W = new Matrix4F();
                    W.Mul(O, camera.ViewMatrix);

                    Vec3F t1 = s_point.Translation;
                    Vec3F t2 = s_point.Translation;

                    if(i > 0)
                    {
                        t1 = s_curve.Spline.Curves[i-1].ControlPoints[2];
                        RenderHandle(t1, W, width/70, OpenGl.GL_LINE_LOOP);
                    }
                    if(i < s_curve.ControlPoints.Count-1)
                    {
                        t2 = s_curve.Spline.Curves[i].ControlPoints[1];
                        RenderHandle(t2, W, width/70, OpenGl.GL_LINE_LOOP);
                    }
                    RenderTangent(t1, t2, O);
                }
            }
        }

        /// <summary>
        /// Uses the same geometry as Render, but as filled polygons under pick names 0 (incoming)
        /// and 1 (outgoing). OnDrag reads these names back to know which tangent the mouse drives.
        /// No tangent line is drawn here, so only the handles can be picked.
        /// </summary>
        public virtual void PickDispatch(SceneNode[] graphPath, RenderState state, IRenderAction action, Pridaren.Graphics.Camera camera)
        {
            for(int i=0; i<s_curve.ControlPoints.Count; ++i)
            {
                IControlPoint p = s_curve.ControlPoints[i];
                if(p == s_point)
                {
                    float width, height;
                    TransformUtils.CalcWorldDimensions(camera, action.TopMatrix, out width, out height);

                    Matrix4F O = new Matrix4F();
                    O.Mul(Matrix4F.CreateTranslation(-p.Translation), action.TopMatrix);
                    Matrix4F W = new Matrix4F();
                    W.Mul(O, camera.ViewMatrix);

                    Vec3F t1 = s_point.Translation;
                    Vec3F t2 = s_point.Translation;

                    if(i > 0)
                    {
                        t1 = s_curve.Spline.Curves[i-1].ControlPoints[2];
                        OpenGl.glPushName(0);
                            RenderHandle(t1, W, width/70, OpenGl.GL_POLYGON);
                        OpenGl.glPopName();
                    }
                    if(i < s_curve.ControlPoints.Count-1)
                    {
                        t2 = s_curve.Spline.Curves[i].ControlPoints[1];
                        OpenGl.glPushName(1);
                            RenderHandle(t2, W, width/70, OpenGl.GL_POLYGON);
                        OpenGl.glPopName();
                    }
                }
            }
        }


        public override bool CreateByGraphBuilder
        {
            get { return false; }
        }

        #region IRenderGraphManipulator members

        public virtual void OnHit(HitRecord[] hits, float x, float y, IRenderAction action,
            Pridaren.Graphics.Camera camera)
        {
            if (s_curve.ControlPoints.Count < 3)
                return;

            uint id = hits[0].RenderObjectData[0];

            // construct a transform that moves the control point to the origin 
            // followed by a translation transform
            s_worldSpaceMatrix = new Matrix4F();
            // Starts from the hit's transform followed by the camera view matrix; the point's
            // translation is subtracted below, as in Render.
            s_worldSpaceMatrix.Mul(hits[0].Transform, camera.ViewMatrix);

            // get the curve transform and find the local to world transform
            for (int i = 0; i < s_curve.ControlPoints.Count; ++i)
            {
                IControlPoint p = s_curve.ControlPoints[i];
                if (p == s_point)
                {
                    s_worldSpaceMatrix.Mul(Matrix4F.CreateTranslation(-p.Translation), s_worldSpaceMatrix);

                    // Picks a three-point window clamped to the curve's ends. Example: with 4
                    // points, i=0 uses points 0,1,2, i=3 uses 1,2,3, and i=1 uses 0,1,2.
                    int adjacentIndex = i;
                    if (i == 0)
                        ++adjacentIndex;
                    else if (i == s_curve.ControlPoints.Count - 1)
                        --adjacentIndex;

                    Vec3F p1 = s_curve.ControlPoints[adjacentIndex - 1].Translation;
                    Vec3F p2 = s_curve.ControlPoints[adjacentIndex].Translation;
                    Vec3F p3 = s_curve.ControlPoints[adjacentIndex + 1].Translation;

                    // find chord lengths with straight points so that we can set our straight tangents
                    Vec3F straight0 = p1 - p2;
                    // Chords are measured before the transform, so they stay in the same local
                    // space as the tangents that ConstrainTangent1 and ConstrainTangent2 scale.
                    s_chord0 = straight0.Length;
                    Vec3F straight1 = p3 - p2;
                    s_chord1 = straight1.Length;

                    s_worldSpaceMatrix.Transform(p1, out p1);
                    s_worldSpaceMatrix.Transform(p2, out p2);
                    s_worldSpaceMatrix.Transform(p3, out p3);

                    // find the plane that all 3 points are on
                    s_planeNormal = Vec3F.Cross(p1 - p2, p3 - p2);
                    // Collinear neighbours give a zero cross product, so the plane then faces the
                    // pick ray instead.
                    if (s_planeNormal.Length == 0)
                        s_planeNormal = TransformUtils.CreateRay(x, y, camera).Direction;
                    // With a unit normal, the distance makes Dot(p2, n) + d equal zero, so the
                    // drag plane passes through the middle point in world space.
                    s_planeNormal /= s_planeNormal.Length;
                    s_planeDistance = -Vec3F.Dot(p2, s_planeNormal);

                    // The tangents as they were when the drag started; the constrain methods copy
                    // their lengths.
                    s_t1 = p.Tangent1;
                    s_t2 = p.Tangent2;
                }
            }
        }

        public virtual void OnDrag(HitRecord[] hits, float x, float y, IRenderAction action,
            Pridaren.Graphics.Camera camera)
        {
            Ray3F cameraRay = TransformUtils.CreateRay(x, y, camera);
            Vec3F newPos = cameraRay.IntersectPlane(s_planeNormal, s_planeDistance);

            // then from world space back to local space
            Matrix4F WI = new Matrix4F();
            // Undoes s_worldSpaceMatrix so the plane hit comes back to the same space as the
            // control point's translation.
            WI.Invert(s_worldSpaceMatrix);
            WI.Transform(newPos, out newPos);

            // finally we move the position back to control point local space
            Vec3F translation = newPos - s_point.Translation;

            // set the local local tangent1 and tangent2 vectors
            if (hits[0].RenderObjectData[0] == 1)
            {
                // Handle 1 drives tangent2, and tangent1 is its mirror, so both handles stay on
                // one line through the point. Holding Shift also keeps the dragged tangent at its
                // original length. The mirrored tangent is always rescaled.
                s_tangent2 = translation;
                s_tangent1 = -translation;
                if((Control.ModifierKeys & Keys.Shift) != 0)
                    ConstrainTangent2();
                ConstrainTangent1();
            }
            else
            {
                s_tangent1 = translation;
                s_tangent2 = -translation;
                if ((Control.ModifierKeys & Keys.Shift) != 0)
                    ConstrainTangent1();
                ConstrainTangent2();
            }
            
            // Goes through the context's recorder as a logical command. Turning off automatic
            // tangent calculation keeps the written values, and Invalidate makes the curve update
            // from them.
            s_editor.Context.Recorder.DoLogicalCommand(delegate()
                {
                    s_point.Tangent1 = s_tangent1;
                    s_point.Tangent2 = s_tangent2;
                    s_point.AutoCalcTangent = false;
                    s_curve.Invalidate();
                }, Localization.EditTangent);
        }

        public virtual void OnEndDrag(HitRecord[] hits, float x, float y, IRenderAction action,
            Pridaren.Graphics.Camera camera)
        {
        }

        /// <summary>
        /// Sets the static editor, point and curve that Render, PickDispatch and the drag handlers
        /// read. The curve is the parent of this object.
        /// </summary>
        public virtual void Bind(DomEditor editor)
        {
            s_editor = editor;
            s_point = As<IControlPoint>();
            s_curve = InternalObject.Parent.CreateInterface<ICurve>();
        }

        #endregion

        /// <summary>
        /// Keeps the direction and replaces the length. Example: a direction of (3,4,0) becomes
        /// (0.6,0.8,0). With a zero original tangent and chord0 of 3, the result has a length of
        /// about 0.999. Otherwise it takes the original tangent's length.
        /// </summary>
        void ConstrainTangent1()
        {
            // normalize s_tangent1, then make it the same length as the original tangent
            // if no original tangent, set to a third of the chord
            s_tangent1 /= s_tangent1.Length;
            if (s_t1 == new Vec3F(0, 0, 0))
                s_tangent1 = s_tangent1 * s_chord0 * 0.333f;
            else
                s_tangent1 *= s_t1.Length;
        }

        void ConstrainTangent2()
        {
            // same as above but with next chord straight tangent for s_tangent2
            s_tangent2 /= s_tangent2.Length;
            if (s_t2 == new Vec3F(0, 0, 0))
                s_tangent2 = s_tangent2 * s_chord1 * 0.333f;
            else
                s_tangent2 *= s_t2.Length;
        }

        /// <summary>
        /// Draws a square of half-size s around p. The matrix stack is reset to identity and given
        /// only the translation from W, so the square stays aligned with the view axes whatever the
        /// rotations in W.
        /// </summary>
        void RenderHandle(Vec3F p, Matrix4F W, float s, int drawMode)
        {
            Matrix4F M = new Matrix4F();
            M.Mul(Matrix4F.CreateTranslation(p), W);
            OpenGl.glPushMatrix();
            OpenGl.glLoadIdentity();
            OpenGl.glTranslatef(M.XTranslation, M.YTranslation, M.ZTranslation);
            OpenGl.glBegin(drawMode);
            OpenGl.glVertex3f( s, -s, 0);
            OpenGl.glVertex3f( s,  s, 0);
            OpenGl.glVertex3f(-s,  s, 0);
            OpenGl.glVertex3f(-s, -s, 0);
            OpenGl.glEnd();
            OpenGl.glPopMatrix();
        }

        /// <summary>
        /// Draws a line between two curve-space positions, with O multiplied onto the current
        /// matrix.
        /// </summary>
        void RenderTangent(Vec3F p1, Vec3F p2, Matrix4F O)
        {
            OpenGl.glPushMatrix();
            Util3D.glMultMatrixf(O);
            OpenGl.glBegin(OpenGl.GL_LINES);
            OpenGl.glVertex3f(p1.X, p1.Y, p1.Z);
            OpenGl.glVertex3f(p2.X, p2.Y, p2.Z);
            OpenGl.glEnd();
            OpenGl.glPopMatrix();
        }

        /// <summary>
        /// Static fields: one drag and one selected point are shared by every instance of this
        /// manipulator.
        /// </summary>
        static DomEditor s_editor;
        static IControlPoint s_point;
        static ICurve s_curve;
        /// <summary>
        /// Set in OnHit; maps the point's local space to view space for the drag and is inverted in
        /// OnDrag.
        /// </summary>
        static Matrix4F s_worldSpaceMatrix;
        static Vec3F s_planeNormal;
        static float s_planeDistance;
        static Vec3F s_tangent1;
        static Vec3F s_tangent2;
        /// <summary>
        /// Tangents stored at OnHit; their lengths, or the chord thirds when they are zero, bound
        /// the dragged tangents.
        /// </summary>
        static Vec3F s_t1;
        static Vec3F s_t2;
        /// <summary>
        /// Straight-line distances from the middle window point to its previous and next
        /// neighbours.
        /// </summary>
        static float s_chord0;
        static float s_chord1;
    }
}

using System;
using System.Collections.Generic;
using System.Windows.Forms;

using Sce.Atf;
using Pridaren.Graphics;
using Pridaren.Graphics.OpenGL;
using Pridaren.VectorMath;

using Pridaren.Dom;
using Pridaren.Collections;
using Pridaren.Dom.Editors;
using Pridaren.Dom.Rendering;
using Pridaren.Editors.Commands;
using Pridaren.Games.Viewers;

using Tao.OpenGl;

namespace Pridaren.Games.Editors.Linears
{
    /// <summary>
    ///  Renders and controls the position of points along a piecewise linear curve.
    /// </summary>
    public class InsertPointManipulator : RenderObject, ICustomManipulator
    {        
        /// <summary>
        /// Pick name for the start-of-path insert handle; it is negative so it can never collide
        /// with a point index or a segment name.
        /// </summary>
        private const int Handle0 = -2;

        #region ICustomManipulator Members

        /// <summary>
        /// Determines if this manager can be applied to a given object.
        /// </summary>
        /// <param name="obj">The DomObject to which the manager would like to attach</param>
        /// <returns>True iff this Manipulator can be attached to the given object</returns>
        protected override bool CanAttach(DomObject obj)
        {
            // Attaches only to objects that are both a linear and a renderable node, since Bind
            // reads both interfaces.
            return Is<ILinear>() && Is<IRenderableNode>();
        }

        public override TraverseState Traverse(Stack<SceneNode> graphPath, IRenderAction action, Camera camera, ICollection<TraverseNode> list)
        {            
            // add ourselves to the traverse-list with a colored wireframe render state
            RenderState renderState = new RenderState(action.RenderState);

            renderState.RenderMode = RenderMode.Wireframe | RenderMode.WireframeColor;
            renderState.WireframeColor = new Vec4F(1.0f, 1.0f, 0f, 1f);
            renderState.LineThickness = 1;
            
            // The manipulator draws itself as a yellow wireframe with thin lines, separate from
            // the state of the path it edits.
            list.Add(new TraverseNode(this, action.TopMatrix, graphPath, renderState));

            return action.TraverseState;
        }

        public override void Release()
        {
            Clear();
            base.Release();
        }

        // IRenderObject members

        protected override void Render(SceneNode[] graphPath, RenderState state, IRenderAction action, Camera camera)
        {
            // Hidden during a shift-drag so the handles are not struck by the scene pick that
            // projects the point.
            if (!s_visible)
                return;

            Gl.glColor3f(1f, 1f, 0f);

            // Modelview for whole selection        
            Matrix4F W = new Matrix4F();
            // W maps the linear's local space to view space and is shared by every handle below.
            W.Mul(action.TopMatrix, camera.ViewMatrix);

            // interior points
            foreach (IControlPoint cp in s_linear.ControlPoints)
            {
                // get control point matrix to world space
                Matrix4F M = new Matrix4F();
                M.Mul(cp.Transform, action.TopMatrix);

                float w, h;
                // The world width at the point's depth scales the handle so it keeps a roughly
                // constant size on screen.
                TransformUtils.CalcWorldDimensions(camera, M, out w, out h);
                
                // create modelview matrix, just for axes
                // loadidentity since these are some oriented world axes with fixed length
                // on screen
                Matrix4F V = new Matrix4F();
                V.Mul(cp.Transform, W);

                Gl.glPushMatrix();
                // The modelview is rebuilt with only the point's view-space translation, so
                // handles stay screen-aligned and unrotated.
                Gl.glLoadIdentity();
                Gl.glTranslatef(V.XTranslation, V.YTranslation, V.ZTranslation);

                RenderHandle(w / 70f, Gl.GL_LINE_LOOP);
                Gl.glPopMatrix();                
            }

            // extremities
            if (s_linear.IsClosed == false)
            {
                // Open paths get arrow handles past each end; the end arrow points along +X and
                // the start arrow along -X. Drawing passes -1 so no pick name is pushed.
                RenderInsertHandle(W, action, camera, s_linear.ControlPoints.Count - 1, -1, 1f);
                RenderInsertHandle(W, action, camera, 0, -1, -1f);
            }
        }

        public void PickDispatch(SceneNode[] graphPath, RenderState state, IRenderAction action, Camera camera)
        {
            if (!s_visible)
                return;

            // Modelview for whole selection        
            Matrix4F W = new Matrix4F();
            W.Mul(action.TopMatrix, camera.ViewMatrix);

            // interior points
            int i = 0;
            // Pick names are laid out as: 0..n-1 for control points, n..n+segs-1 for segments,
            // 2n-1 for the end handle and Handle0 for the start handle.
            foreach (IControlPoint cp in s_linear.ControlPoints)
            {
                // get control point matrix to world space
                Matrix4F M = new Matrix4F();
                M.Mul(cp.Transform, action.TopMatrix);

                float w, h;
                TransformUtils.CalcWorldDimensions(camera, M, out w, out h);
                
                // create modelview matrix, just for axes
                // loadidentity since these are some oriented world axes with fixed length
                // on screen
                Matrix4F V = new Matrix4F();
                V.Mul(cp.Transform, W);

                Gl.glPushMatrix();
                Gl.glLoadIdentity();
                Gl.glTranslatef(V.XTranslation, V.YTranslation, V.ZTranslation);

                // pushName commands must come after modelview set, because
                // it would apply to the pick matrix and supercede the modelview commands
                Gl.glPushName(i++);

                RenderHandle(w / 70f, Gl.GL_POLYGON);
                Gl.glPopName();

                Gl.glPopMatrix();
            }

            // interior lines
            Gl.glPushMatrix();
            Util3D.glMultMatrixf(action.TopMatrix);
            {
                int numPoints = s_linear.ControlPoints.Count;
                // An open path of n points has n-1 segments; a closed path with more than two
                // points adds the closing segment.
                int numSegs = numPoints - 1;

                if (s_linear.IsClosed == true && numPoints > 2)
                    numSegs++;

                // for each segment in linear
                for (int s = 0; s < numSegs; s++)
                {
                    // create a pickname using the segment index (as the optional int payload)
                    Gl.glPushName(numPoints + s);

                    // down in GL world to transmit geometry of segment + tag with pickname data
                    // we draw 10 line pieces because we don't want to do a magic calculation on pixel size
                    // to determine the granularity at this point.
                    Gl.glBegin(Gl.GL_LINE_STRIP);
                    // Eleven vertices, from t=0 to t=1 in steps of 0.1, approximate each segment
                    // for picking.
                    for (int j = 0; j <= 10; j++)
                    {
                        Vec3F value = s_linear.InterpolateSegment(s, j / 10f);
                        Gl.glVertex3f(value.X, value.Y, value.Z);
                    }
                    Gl.glEnd();

                    // drop pickname off the name stack, we're done with this segment
                    Gl.glPopName();
                }
            }
            Gl.glPopMatrix();

            // off the path
            if (s_linear.IsClosed == false)
            {
                // The end handle uses 2n-1; for an open path that is one past the last segment
                // name n+(n-2), so OnHit maps it to insertion index n.
                RenderInsertHandle(W, action, camera, s_linear.ControlPoints.Count - 1, 2 * s_linear.ControlPoints.Count - 1, 1f);
                RenderInsertHandle(W, action, camera, 0, Handle0, -1f);
            }
        }

        #endregion

        #region IRenderPick Members
        
        public override bool CreateByGraphBuilder
        {
            get { return false; }
        }

        /// <summary>
        /// OnHit is called when this manipulator is triggered through PickDispatch.
        /// </summary>
        /// <param name="hits">Hit records carrying the pickname payload</param>
        /// <param name="x">Screen NDC</param>
        /// <param name="y">Screen NDC</param>
        /// <param name="action">Picking action</param>
        /// <param name="camera">Camera used for picking</param>
        public void OnHit(HitRecord[] hits, float x, float y, IRenderAction action, Camera camera)
        {
            // Only the first value of the first record is read, so each pick name must carry
            // exactly one value.
            int hitPointIndex = (int) hits[0].RenderObjectData[0];

            // A segment or handle hit is overridden by any control point found in the other hit
            // records, so existing points take priority over insertion.
            if (hitPointIndex >= s_linear.ControlPoints.Count)
            {
                for (int i = 1; i < hits.Length; i++)
                {
                    int tmpIndex = (int) hits[i].RenderObjectData[0];
                    if (tmpIndex >= 0 && tmpIndex < s_linear.ControlPoints.Count)
                    {
                        hitPointIndex = tmpIndex;
                        break;
                    }
                }
            }

            // clicking an existing point edits it; clicking a segment or an end handle
            // inserts a new point there
            if (hitPointIndex < s_linear.ControlPoints.Count && hitPointIndex != Handle0)
            {
                // reset vars - no need to undo because we didn't create any new objects in the scene
                s_newPoint = null;
                // hitPointIndex is non-negative here, since Handle0 is the only negative name that
                // is ever pushed.
                s_editPoint = s_linear.ControlPoints[hitPointIndex];

                s_translation = s_editPoint.Translation;
            }
            else
            {
                LogicalCommandRecorder<Path<DomObject>> recorder = s_editor.Context.Recorder;

                recorder.DoLogicalCommand
                (
                    delegate
                    {
                        // insert new point at end or beginning of list
                        s_newPoint = s_linear.CreatePoint();
                        s_editPoint = s_newPoint;

                        // interior features: use the index passed up from closest point, the linear selects the end or beginning of segments closer to this handle
                        // termini features of a linear: both ends of list, use index passed up from render object payload - make sure its a -1 sentinel as well
                        if (hitPointIndex != Handle0)
                            s_insertionPoint = hitPointIndex - s_linear.ControlPoints.Count + 1;
                        else // it must be -2, use the 0th slot
                            s_insertionPoint = 0;

                        s_linear.ControlPoints.Insert(s_insertionPoint, s_editPoint);
                    },
                    Localization.InsertPoint
                );
            }

            // store stuff for OnDrag            
            s_worldSpaceMatrix = new Matrix4F();
            // Captures the hit object's view-space matrix and its inverse once per pick, so every
            // OnDrag maps into the same space.
            s_worldSpaceMatrix.Mul(hits[0].Transform, camera.ViewMatrix);
            s_invGlobalMatrix = new Matrix4F();
            s_invGlobalMatrix.Invert(hits[0].Transform);
            s_pickAction.Set(action);

            // small execption: on first hit, make a speculative transformation 
            // in WS so that initial feedback is smoother, otherwise it can be choppy
            // and misleading for the time it takes to open an undo block, make new points etc.
            OnDrag(hits, x, y, action, camera);
        }

        /// <summary>
        /// OnDrag is called when this manipulator is dragged after a hit through PickDispatch.
        /// </summary>
        /// <param name="hits">Hit records of the initial pick</param>
        /// <param name="x">Screen NDC</param>
        /// <param name="y">Screen NDC</param>
        /// <param name="action">Render action</param>
        /// <param name="camera">Camera used for unprojecting mouse event into world space</param>
        public void OnDrag(HitRecord[] hits, float x, float y, IRenderAction action, Camera camera)
        {
            if (s_editPoint != null)
            {
                LogicalCommandRecorder<Path<DomObject>> recorder = s_editor.Context.Recorder;
                recorder.DoLogicalCommand
                (
                    delegate
                    {
                        // Shift projects onto scene geometry, Ctrl snaps to the grid, and
                        // otherwise the point moves in the world plane through the hit origin.
                        if ((Control.ModifierKeys & Keys.Shift) != 0)
                        {
                            Vec3F hit = new Vec3F();                            

                            // NDC runs from -0.5 to 0.5; for example x=0 on an 800 px viewport
                            // gives pixel 400, and y is flipped because window rows grow downward.
                            int xx = (int) ((x + 0.5f) * action.ViewportWidth);
                            int yy = (int) ((1.0f - (y + 0.5f)) * action.ViewportHeight);

                            Scene scene = hits[0].GraphPath[hits[0].GraphPath.Length - 1] as Scene;
                            // The linear and its handles are hidden so the scene pick does not
                            // strike the path being edited.
                            s_node.Visible = false;

                            s_visible = false;

                            // pick and project point
                            if (s_pickAction.Intersect(camera, xx, yy, scene, ref hit))
                            {
                                // The hit is in world space and is brought into the linear's local
                                // space before it is assigned.
                                s_invGlobalMatrix.Transform(hit, out hit);
                                s_editPoint.Translation = hit;
                            }
                            // Visibility is restored even when nothing is struck, so the path
                            // never stays hidden after a miss.
                            s_pickAction.Clear();
                            s_node.Visible = true;
                            s_visible = true;
                        } else if ((Control.ModifierKeys & Keys.Control) != 0 && s_grid != null)
                        {
                            // project point on grid
                            Vec3F hit = new Vec3F();
                            hit = s_grid.Project(x, y, camera);

                            s_invGlobalMatrix.Transform(hit, out hit);
                            s_editPoint.Translation = hit;
                        }
                        else
                        {                            
                            // get mouse position, find intersection with XY plane
                            s_editPoint.Translation = CalcDragPoint(x, y, s_worldSpaceMatrix, camera);
                        }
                    },
                    Localization.InsertPoint
                );
            }
        }

        public void OnEndDrag(HitRecord[] hits, float x, float y, IRenderAction action, Camera camera)
        {            
            // Clearing the edit point stops later drags from moving it; an inserted point stays in
            // the linear.
            s_editPoint    = null;
            s_newPoint     = null;                                
        }

        #endregion

        #region IEditorManipulator Members

        /// <summary>
        /// Bind manager to a Document
        /// </summary>
        /// <param name="editor">Attached editor</param>
        public void Bind(DomEditor editor)
        {
            // unbind from old linear
            Clear();

            s_editor = editor;            
            // A null editor leaves the manipulator fully cleared and unbound.
            if (s_editor == null) return;

            var game = editor.Context as IGameDocument;
            if (game != null)
            {
                IGame currentGame = game.Game;                
                // The grid is only set for game documents; Ctrl-dragging otherwise falls back to
                // the plane drag.
                s_grid = currentGame.GridObject;
            }            

            // this is really the first and only chance to associate the manipulator
            // with an object
            s_linear = As<ILinear>();
            s_node = As<IRenderableNode>();           
        }

        #endregion

        /// <summary>
        /// Render a little square since spheres are slow and finicky, and this is fast and
        /// looks cool.  
        /// </summary>
        /// <param name="s"></param>
        private void RenderHandle(float s, int drawMode)
        {
            Gl.glBegin(drawMode);
            Gl.glVertex3f(s, -s, 0);
            Gl.glVertex3f(s, s, 0);
            Gl.glVertex3f(-s, s, 0);
            Gl.glVertex3f(-s, -s, 0);
            Gl.glEnd();
        }

        private void RenderInsertHandle(Matrix4F W, IRenderAction action, Camera camera, int ptNum, int pickName, float dir)
        {
            float w, h;            

            int numPoints = s_linear.ControlPoints.Count;

            if (numPoints == 0)
                return;
            
            // Negative point numbers are clamped to the first point.
            if (ptNum < 0) ptNum = 0;

            // world space matrix of linear point
            Vec3F tc = s_linear.ControlPoints[ptNum].Translation;
            Matrix4F M = Matrix4F.CreateTranslation(tc);
            Matrix4F MW = new Matrix4F();
            MW.Mul(M, action.TopMatrix);

            TransformUtils.CalcWorldDimensions(camera, MW, out w, out h);
            // The arrow is offset 3% of the world width from its point so it sits just past the
            // path end.
            float s = w/100f*3f;

            Matrix4F MV = new Matrix4F();
            MV.Mul(M, W);

            // create modelview
            Gl.glPushMatrix();
            Gl.glLoadIdentity();
            Gl.glTranslatef(MV.XTranslation, MV.YTranslation, MV.ZTranslation);
            
            // supressing pick if name is -1, otherwise we can have a pick place a second
            // name on the name stack, which screws up our logic in picking parts of the
            // linear.

            // pushName commands must come after modelview set, because
            // it would apply to the pick matrix and supercede the modelview commands
            if (pickName != -1)
                Gl.glPushName(pickName);

            RenderInsertHandle(w/100f, s, Gl.GL_POLYGON, dir);

            if (pickName != -1)
                Gl.glPopName();

            Gl.glPopMatrix();
        }

        private void RenderInsertHandle(float s, float o, int drawMode, float dir)
        {
            Gl.glBegin(drawMode);
            // Each arrow is a triangle; dir mirrors it about the point, so -1 points toward -X.
            Gl.glVertex3f(dir*(-s + o), s, 0);
            Gl.glVertex3f(dir*(s + o), 0, 0);
            Gl.glVertex3f(dir*(-s + o), -s, 0);
            Gl.glEnd();
        }        

        /// <summary>
        /// Calculate the drag point to drag the selected object.
        /// Keeps new position on plane.
        /// </summary>
        /// <param name="x">NDC</param>
        /// <param name="y">NDC</param>
        /// <param name="W">world space of hit point</param>
        /// <param name="camera">camera used to get hit ray, not necessarily current camera</param>
        private Vec3F CalcDragPoint(float x, float y, Matrix4F W, Camera camera)
        {
            Vec3F wsOrigin = new Vec3F(W.Translation);
            Vec3F wsZAxis = new Vec3F(0.0f, 0.0f, 1.0f);
            Ray3F ray = TransformUtils.CreateRay(x, y, camera);
            // The drag plane faces +Z and passes through the hit origin's height, so dragging
            // keeps Z fixed in world space.
            Vec3F snapPoint = ray.IntersectPlane(wsZAxis, -wsOrigin.Z);
            
            // STEP 1: Transform hit point from world space into node space
            Matrix4F W_inverse = new Matrix4F();
            W_inverse.Invert(W);
            // The plane hit is mapped back from view-composed space into the hit node's local
            // space.
            W_inverse.Transform(snapPoint, out snapPoint);

            return snapPoint;
        }

        /// <summary>
        /// Unbind and clear all tool references
        /// </summary>
        private void Clear()
        {
            s_editor = null;
            s_linear = null;
            s_node = null;            
            
            s_newPoint = null;
            s_editPoint = null;                         

            s_grid = null;

            // The pick action is reset too, so nothing from the old scene lingers.
            s_pickAction.Clear();
        }

        #region private fields

        private static DomEditor         s_editor;
        private static ILinear           s_linear;
        private static IRenderableNode   s_node;
        
        private static int               s_insertionPoint;
        private static IControlPoint     s_newPoint;
        private static IControlPoint     s_editPoint;

        private static Matrix4F s_worldSpaceMatrix;
        /// <summary>
        /// transform on pick hit
        /// used to do initial transformation on first pickhit during construction
        /// </summary>
        private static Matrix4F s_invGlobalMatrix;       
        private static Vec3F    s_translation;        

        private static PickAction s_pickAction = new PickAction(null);
        private static bool s_visible = true;

        private static IGrid s_grid;                        

        #endregion

    }
}

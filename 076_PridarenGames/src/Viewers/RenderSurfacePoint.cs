using System;
using System.Collections.Generic;
using System.Windows.Forms;

using Tao.OpenGl;

using Sce.Atf;
using Pridaren.VectorMath;
using Pridaren.Graphics;
using Pridaren.Graphics.OpenGL;


using Pridaren.Dom;
using Pridaren.Dom.Rendering;
using Pridaren.Dom.Editors;

namespace Pridaren.Games.Viewers
{
    public class RenderSurfacePoint : RenderObject, IRenderPick
    {
        #region IRenderObject overrides

        protected override bool CanAttach(DomObject domObject)
        {
            //This render object works with IRenderableNodes.
            return domObject.CanCreateInterface<IRenderableNode>();
        }

        /// <summary>
        /// Attach this render objct to a SceneNode instance</summary>
        /// <param name="node">The SceneNode instance</param>
        public void Attach(SceneNode node)
        {
            // remove old data
            if (m_data != null)
            {
                m_data.Dispose();
                m_data = null;
            }

            // set new data
            if (node != null)
            {
                // Data adds this render object to the node, and Dispose removes it, so one
                // RenderSurfacePoint is registered per attached node at a time.
                m_data = new Data(node);
            }
        }

        /// <summary>
        /// Enabled, Color and the surface values read m_data, so they need Attach to have been
        /// called with a node first.
        /// </summary>
        public bool Enabled
        {
            get { return m_data.m_enabled; }
            set { m_data.m_enabled = value; }
        }

        public bool SurfacePointValid
        {
            get { return m_data.m_surfacePointValid; }
        }

        // note: surface point and normal are stored in local space
        public Vec3F WorldSurfacePoint
        {
            get
            {
                if (!m_data.m_surfacePointValid)
                {
                    throw new InvalidOperationException("surface point was not valid");
                }

                Vec3F point;

                // The point is kept in local space, so it follows the object when it moves. Each
                // read turns it back into world space using the current path transform.
                GetLocalToWorld().Transform(m_data.m_surfacePoint, out point);

                return point;
            }
            set
            {
                m_data.m_surfacePointValid = true;

                // Setting the point marks it valid before it is stored; nothing here clears the
                // flag again except replacing Data.
                GetWorldToLocal().Transform(value, out m_data.m_surfacePoint);
            }
        }

        public bool SurfaceNormalValid
        {
            get { return m_data.m_surfaceNormalValid; }
        }

        // note: surface point and normal are stored in local space
        public Vec3F WorldSurfaceNormal
        {
            get
            {
                if (!m_data.m_surfaceNormalValid)
                {
                    throw new InvalidOperationException("surface normal was not valid");
                }

                Vec3F normal;

                // Normals use TransformNormal, which leaves out translation, so moving the object
                // does not change the arrow direction.
                GetLocalToWorld().TransformNormal(m_data.m_surfaceNormal, out normal);

                return normal;
            }
            set
            {
                m_data.m_surfaceNormalValid = true;

                GetWorldToLocal().TransformNormal(value, out m_data.m_surfaceNormal);
            }
        }

        public Vec4F Color
        {
            get { return m_data.m_color; }
            set { m_data.m_color = value; }
        }

        public override TraverseState Traverse(
            Stack<SceneNode> graphPath, 
            IRenderAction action, 
            Camera camera, 
            ICollection<TraverseNode> list)
        {
            // Returning the inherited state without adding a node means nothing is drawn until a
            // valid point exists and the node is enabled.
            if (m_data == null || !m_data.m_enabled || 
                m_data.m_node == null || !m_data.m_surfacePointValid)
            {
                return action.TraverseState;
            }

            RenderState newState = new RenderState();
            newState.RenderMode = RenderMode.Smooth | RenderMode.CullBackFace;
            newState.SolidColor = m_data.m_color;

            TraverseNode node = action.GetUnusedNode();
            node.Init(this, action.TopMatrix, graphPath, newState);
            list.Add(node);

            return TraverseState.Continue;
        }

        public override void Release()
        {
            base.Release();
        }

        protected override void Render(SceneNode[] graphPath, RenderState state, IRenderAction action, Camera camera)
        {
            // A known normal draws an arrow and returns; otherwise a disk is drawn at the point.
            if (m_data.m_surfaceNormalValid)
            {
                // transform normal and local position from local to world space
                Vec3F worldPos;
                action.TopMatrix.Transform(m_data.m_surfacePoint, out worldPos);

                // determine radius of arrow point and shaft
                float axis; 
                
                if (camera.Frustum.IsOrtho)
                {
                    // Arrow size follows the visible half-height, so the arrow keeps about the
                    // same size on screen at any zoom. With Top 10 and Bottom -10, axis is 10, the
                    // arrow is 1.25 long and the radius is 0.125.
                    axis = (camera.Frustum.Top - camera.Frustum.Bottom) / 2;       // / 2 because it is half the diameter
                }
                else
                {
                    axis = (float)Math.Tan(camera.Frustum.FovY / 2) * (worldPos - camera.Eye).Length;
                }
                float diameter = axis / 8f;
                
                float radius = diameter * 0.1f;

                Vec3F worldNormal;
                action.TopMatrix.TransformNormal(m_data.m_surfaceNormal, out worldNormal);

                // calculate position of end point of arrow point
                Vec3F arrowEnd = worldPos + diameter * worldNormal;

                // push matrix
                Gl.glPushMatrix();

                // initialize item matrix
                Util3D.glLoadMatrixf(camera.ViewMatrix);

                // draw arrow
                Util3D.DrawArrowDisplayList(worldPos, arrowEnd, radius);

                // pop matrix
                Gl.glPopMatrix();

                return;
            }

            // calculate ViewMatrix-adjusted position:
            // adjusted = ViewMatrix x M x S x P
            Matrix4F viewToLocal = new Matrix4F();
            Matrix4F localToWorld = new Matrix4F(action.TopMatrix);

            Matrix4F P = new Matrix4F();
            P.Set(m_data.m_surfacePoint);

            // This puts a translation to the surface point into the model matrix, giving the
            // point's own frame in world space.
            localToWorld.Mul(P, localToWorld);
            // Orthonormalizing removes scale so the disk size depends only on the camera, not on
            // how the object is scaled.
            localToWorld.OrthoNormalize(localToWorld);

            viewToLocal.Mul(localToWorld, camera.ViewMatrix);

            Vec3F pos = viewToLocal.Translation;

            // find radius of unit circle from field of view and object distance
            float unitCircleRadius;

            // get unit circle with orthographic view
            if (camera.Frustum.IsOrtho)
            {
                unitCircleRadius = (camera.Frustum.Top - camera.Frustum.Bottom) / 2;
            }

            // get unit circle with perspective view
            else
            {
                // note: FovY = 2 * tan(r/d) -> r = d x tan(FovY/2) where r is unit circle's radius and d is its distance from point.
                unitCircleRadius = -viewToLocal.ZTranslation * (float)Math.Tan(camera.Frustum.FovY / 2);
            }

            // Draw star (circle), translated by result

            // push matrix
            Gl.glPushMatrix();

            // initialize item matrix
            Gl.glLoadIdentity();

            // translate to position
            Gl.glTranslatef(pos.X, pos.Y, pos.Z);

            // draw quadric
            Glu.gluQuadricDrawStyle(s_quadric, Glu.GLU_FILL);
            // The disk size is a fixed fraction of the visible half-height, so it stays the same
            // size on screen. With a radius of 120, the disk runs from 1 to 3.
            Glu.gluDisk(s_quadric, unitCircleRadius / 120f, unitCircleRadius / 40f, 10, 1);

            // pop matrix
            Gl.glPopMatrix();
        }

        public override bool CreateByGraphBuilder
        {
            get { return false; }
        }

        public void PickDispatch(
            SceneNode[] graphPath,
            RenderState renderState,
            IRenderAction renderAction,
            Camera camera)
        {
        }

        /// <summary>
        /// Returns matrix that transforms point from world to local space</summary>
        /// <returns>Matrix that transforms point from world to local space</returns>
        private Matrix4F GetWorldToLocal()
        {
            // find global transform as it is at the time when surface point is valid
            Pridaren.Collections.Path<DomObject> path = 
                new Pridaren.Collections.Path<DomObject>(base.InternalObject.GetPath());
            Matrix4F mat = TransformUtils.CalcPathTransform(path, path.Count - 1);

            // calculate inverted matrix
            Matrix4F result = new Matrix4F();
            result.Invert(mat);
            return result;
        }

        /// <summary>
        /// Returns matrix that transforms point from local to world space</summary>
        /// <returns>Matrix that transforms point from local to world space</returns>
        private Matrix4F GetLocalToWorld()
        {
            // find global transform as it is at the time when surface point is valid
            Pridaren.Collections.Path<DomObject> path =
                new Pridaren.Collections.Path<DomObject>(base.InternalObject.GetPath());
            Matrix4F mat = TransformUtils.CalcPathTransform(path, path.Count - 1);

            return mat;
        }

        #endregion

        /// <summary>
        /// One quadric is created when the class loads and shared by every instance; it is never
        /// freed here.
        /// </summary>
        private static Glu.GLUquadric s_quadric = Glu.gluNewQuadric();

        #region declarations of Data class

        /// <summary>
        /// Data contains the rendering information for RenderSurfacePoint</summary>
        private class Data : IDisposable
        {
            /// <summary>
            /// Constructor</summary>
            /// <param name="node">SceneNode instance</param>
            public Data(SceneNode node)
            {
                this.m_node = node;
                
                // Data registers this render object type on the node.
                this.m_node.AddRenderObject<RenderSurfacePoint>(false);
            }

            #region IDisposable Members

            public void Dispose()
            {
                if (this.m_node != null)
                {
                    this.m_node.RemoveRenderObject(typeof(RenderSurfacePoint), false);
                    this.m_node = null;
                }
            }

            #endregion

            public SceneNode m_node;
            public Vec3F m_surfacePoint;
            public Vec3F m_surfaceNormal;
            public bool m_surfacePointValid = false;
            public bool m_surfaceNormalValid = false;
            public bool m_enabled = true;
            public Vec4F m_color = new Vec4F(1.0f, 1.0f, 0.0f, 1.0f);
        }

        #endregion

        private Data m_data;
    }
}

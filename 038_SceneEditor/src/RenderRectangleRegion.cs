/*
 * Draws a rectangular scene region as a flat, optionally textured quad and reports its bounds and
 * visibility. CanAttach refuses video screens and club bulletin screens. It then caches the
 * rectangle region, renderable node and game object adapters, and loads a texture named by the DOM
 * type's sceneeditor annotation. Traverse queues a solid pass, which carries the texture when one
 * is loaded, and a wireframe pass when the viewer or this object's own render state calls for one.
 * Render draws a unit quad in the node's XZ plane, and the bounds and visibility members forward
 * to the game object.
 */
using System;
using System.Collections.Generic;
using Pridaren.Dom;
using Sce.Atf.Rendering;
using Sce.Atf.VectorMath;
using Pridaren.Dom.Rendering;
using Pridaren.Dom.Editors;
using Pridaren.Games.Editors;
using Pridaren.Games.Viewers;
using Tao.OpenGl;
using Home.Core;
using Pridaren.Collections;
using Sce.Atf.Rendering.OpenGL;
using System.IO;

namespace SceneEditor
{
    public class RenderRectangleRegion : RenderObject, IBoundable, IVisible
    {
        protected override bool CanAttach(DomObject domObject)
        {
            // Objects that can become a video screen or a club bulletin screen are refused before
            // any adapter is cached.
            if (domObject.CanCreateInterface<VideoScreen>() || domObject.CanCreateInterface<ClubBulletinScreen>())
            {
                return false;
            }

            m_region = As<RectangleRegion>();
            m_node = As<IRenderableNode>();
            m_boundable = As<IGameObject>() as IBoundable;

            // Scaling is allowed on the node and the rotate-pivot translation flag is cleared;
            // other transformation flags keep their values.
            if (m_node != null)
            {
                m_node.TransformationType |= TransformationTypes.Scale;
                m_node.TransformationType &= ~TransformationTypes.RotatePivotTranslation;
            }

            // The annotation value is combined with the native bin folder, and Path.Combine
            // returns it unchanged if it is already rooted; the Uri round trip turns the result
            // into a local file path for SetTexture.
            var texture = domObject.Type.FindAnnotation("sceneeditor", "texture");
            if (texture != null)
            {
                texture = Path.Combine(Home.Core.Platform.GetNativeBinFolder(), texture);
                Uri textureUri = new Uri(texture);
                SetTexture(textureUri.LocalPath);
            }

            // The transform flags above are set only when m_node exists; this check refuses the
            // attach when either interface is missing.
            return m_region != null && m_node != null;
        }

        public override TraverseState Traverse(Stack<SceneNode> graphPath, IRenderAction renderAction, Camera camera, ICollection<TraverseNode> traverseList)
        {
            var rs = renderAction.RenderState;

            bool solid = (rs.RenderMode & RenderMode.Solid) != 0;
            bool wireframe = (rs.RenderMode & RenderMode.Wireframe) != 0;
            bool pointsOnly = ((m_renderState.RenderMode & RenderMode.Solid) != 0) &&
                              ((m_renderState.RenderMode & RenderMode.Wireframe) != 0);
            bool alwayWireframe = ((m_renderState.RenderMode & RenderMode.Solid) == 0) &&
                              ((m_renderState.RenderMode & RenderMode.Wireframe) != 0);

            if (solid)
            {
                RenderState newRS = new RenderState(rs);

                // Texture is cleared from the copied state first, so the fill pass can only apply
                // this region's own texture, which is set just below.
                newRS.RenderMode &= ~(RenderMode.Wireframe | RenderMode.Texture | RenderMode.DepthEnabled);

                if ((m_renderState.RenderMode & RenderMode.Lit) == 0)
                    newRS.RenderMode &= ~(RenderMode.Lit);
                newRS.SolidColor = m_solidColor;

                // -1 marks no texture, so any name of zero or above is bound and the Texture flag
                // is set.
                if (m_textureName >= 0)
                {
                    newRS.TextureName = m_textureName;
                    newRS.RenderMode |= RenderMode.Texture;
                }

                TraverseNode tn = new TraverseNode(renderAction.RenderObject, renderAction.TopMatrix, graphPath, newRS);
                tn.WorldSpaceBoundingBox = BoundingBox;

                traverseList.Add(tn);
            }

            // The wireframe pass strips texture and lighting even when a texture is loaded. It
            // adds Wireframe, depth testing and the region's own color only when the viewer's mode
            // lacks Wireframe.
            if (wireframe || pointsOnly || alwayWireframe)
            {
                RenderState newRS = new RenderState(rs);
                newRS.RenderMode &= ~(RenderMode.Solid | RenderMode.Texture | RenderMode.Lit | RenderMode.Alpha | RenderMode.CullBackFace);
                if (!wireframe)
                {
                    newRS.RenderMode |= RenderMode.Wireframe | RenderMode.DepthEnabled;                    
                    newRS.WireframeColor = m_wireframeColor;
                }

                TraverseNode tn = new TraverseNode(renderAction.RenderObject, renderAction.TopMatrix, graphPath, newRS);
                tn.WorldSpaceBoundingBox = BoundingBox;
                traverseList.Add(tn);
            }

            return renderAction.TraverseState;
        }

        protected override void Render(SceneNode[] graphPath, RenderState state, IRenderAction action, Camera camera)
        {
            if (!Visible)
                return;

            Matrix4F world = action.TopMatrix;
            // A negative polygon offset pulls the filled quad toward the camera in depth, so it
            // wins depth tests against coplanar geometry; the offset is disabled again after
            // drawing.
            Gl.glPolygonOffset(-1.0f, -1.0f);
            Gl.glEnable(Gl.GL_POLYGON_OFFSET_FILL);
            Gl.glPushMatrix();
            Gl.glMultMatrixf(world.ToArray());

            // The quad is 1 by 1 in the XZ plane at y = 0, centred on the origin, and the world
            // matrix sizes it; U runs from 0 at x = 0.5 to 1 at x = -0.5, and V runs from 0 at z =
            // -0.5 to 1 at z = 0.5.
            Gl.glBegin(Gl.GL_QUADS);

            Gl.glTexCoord2f(0.0f, 1.0f);
            Gl.glVertex3f(0.5f, 0.0f, 0.5f);

            Gl.glTexCoord2f(0.0f, 0.0f);
            Gl.glVertex3f(0.5f, 0.0f, -0.5f);

            Gl.glTexCoord2f(1.0f, 0.0f);
            Gl.glVertex3f(-0.5f, 0.0f, -0.5f);

            Gl.glTexCoord2f(1.0f, 1.0f);
            Gl.glVertex3f(-0.5f, 0.0f, 0.5f);
            Gl.glEnd();

            Gl.glPopMatrix();
            Gl.glDisable(Gl.GL_POLYGON_OFFSET_FILL);
        }

        #region IBoundable Interface

        public Box CalculateBoundingBox()
        {

            // This is the local box before the node transform: plus or minus 1 in X and Z, and
            // plus or minus 0.005 in Y at the default height.
            Box box = new Box(new Vec3F (-1.0f, -(m_height * 0.5f), -1.0f), 
                             new Vec3F(1.0f, (m_height * 0.5f), 1.0f));
            box.Transform(m_node.Transform);

            return box;
        }

        /// <summary>
        /// These members forward to the game object adapter cached in CanAttach, which is cast to
        /// IBoundable there and to IVisible in Visible.
        /// </summary>
        public Box BoundingBox
        {
            get
            {
                return m_boundable.BoundingBox;
            }
            set
            {
                m_boundable.BoundingBox = value;
            }
        }

        public void BindBoundingBox(IList<DomObject> constraint)
        {
            m_boundable.BindBoundingBox(constraint);
        }
        public void UnbindBoundingBox(IList<DomObject> constraint)
        {
            m_boundable.UnbindBoundingBox(constraint);
        }

        public void BindInputDataSet(IList<DomObject> constraint)
        {
            m_boundable.BindInputDataSet(constraint);
        }

        #endregion

        #region IVisible Interface

        public bool Visible
        {
            get { return ((IVisible)m_boundable).Visible; }
            set { ((IVisible)m_boundable).Visible = value; }
        }      

        #endregion

        /// <summary>
        /// After this call Traverse no longer adds a texture to the solid pass.
        /// </summary>
        public void ClearTexture()
        {
            m_textureName = -1;
        }

        /// <summary>
        /// A missing file leaves m_textureName untouched, so the result reflects any texture loaded
        /// earlier; the method returns false only when the field is -1 after the call.
        /// </summary>
        public bool SetTexture(string filename)
        {
            if (File.Exists(filename))
                m_textureName = Singleton<TextureManager>.Instance.GetTextureName(filename);
           
            if (m_textureName == -1)
                return false;
            else 
                return true;
        }

        public Vec4F WireframeColor
        {
            get { return m_wireframeColor; }
            set { m_wireframeColor = value; }
        }

        public Vec4F SolidColor
        {
            get { return m_solidColor; }
            set { m_solidColor = value; }
        }

        public RenderState RenderState
        {
            get { return m_renderState; }
        }

        /// <summary>
        /// Thickness used only by CalculateBoundingBox; the quad itself is flat.
        /// </summary>
        float m_height = 0.01f;

        RectangleRegion m_region;
        IRenderableNode m_node;
        IBoundable m_boundable;
        Vec4F m_wireframeColor = new Vec4F(1.0f, 1.0f, 1.0f, 1.0f);
        Vec4F m_solidColor = new Vec4F(1.0f, 0.0f, 1.0f, 1.0f);

        protected RenderState m_renderState = new RenderState();

        /// <summary>
        /// Texture manager name of the loaded texture, or -1 for none; within this class only
        /// SetTexture and ClearTexture write it.
        /// </summary>
        protected int m_textureName = -1;
    }    
}

/*
 * Renders sound portals in the editor. CanAttach allows rotate and scale pivots and caches the
 * SoundPortal interface. Traverse queues a half-alpha cyan face pass and/or an opaque cyan edge
 * pass, depending on the incoming mode, using the portal's game-object bounding box. When the
 * portal is visible and the editor's current mode matches, Render draws a unit wireframe sphere
 * under the node matrix with depth testing off. It then draws a turquoise line from each
 * referenced zone's translation to the portal's, and finally calls the base renderer.
 */
using System.Collections.Generic;
using Pridaren.Dom.Rendering;
using Pridaren.Dom;
using Pridaren.Games.Viewers;
using SceneEditor;
using Pridaren.Graphics;
using Pridaren.Graphics.OpenGL;
using Tao.OpenGl;
using Pridaren.VectorMath;
using Pridaren.Dom.Editors;
using SceneInterfaces;
using Pridaren.Games.Editors;


namespace SceneEditor.Sound
{
    class RenderSoundPortal : RenderObject
    {
        SoundPortal m_portal;
 

        /// <summary>
        /// Adds pivot transforms to those already allowed, and leaves the attach decision to the
        /// base class. m_portal must be set here because Traverse and Render dereference it.
        /// </summary>
        protected override bool CanAttach(DomObject o)
        {
            IRenderableNode node = this.As<IRenderableNode>();
            node.TransformationType |= TransformationTypes.RotatePivot | TransformationTypes.ScalePivot;

			m_portal = o.CreateInterface<SoundPortal>();

            return base.CanAttach(o);
        }

        public override TraverseState Traverse(Stack<SceneNode> graphPath, IRenderAction renderAction, Camera camera, ICollection<TraverseNode> traverseList)
        {
            RenderState originalState = renderAction.RenderState;

            bool needFaceRender = (originalState.RenderMode & RenderMode.Face) != 0;
            bool needEdgeRender = (originalState.RenderMode & RenderMode.Edge) != 0;

            if (needFaceRender)
            {
                // build render state to use
                RenderState state = new RenderState(originalState);

                if ((originalState.RenderMode & RenderMode.Textured) == 0)
                    state.RenderMode &= ~RenderMode.Textured;

                state.RenderMode &= ~(RenderMode.Edge | RenderMode.Vertex | RenderMode.Wire);
                state.SolidColor = new Vec4F(0.0f, 1.0f, 1.0f, 0.5f);
                state.RenderMode |= RenderMode.Smooth | RenderMode.Solid;

                TraverseNode traverseNode = new TraverseNode(renderAction.RenderObject, renderAction.TopMatrix, graphPath, state);
                traverseNode.WorldSpaceBoundingBox = m_portal.As<IBoundable>().BoundingBox;
                traverseList.Add(traverseNode);
            }

            if (needEdgeRender)
            {
                // build render state to use
                RenderState state = new RenderState(originalState);
                state.RenderMode &= ~(RenderMode.Face | RenderMode.Vertex | RenderMode.Textured | RenderMode.Lit | RenderMode.Smooth);

                // Edges are opaque cyan, while the face pass uses the same hue at half alpha.
                state.WireframeColor = new Vec4F(0.0f, 1.0f, 1.0f, 1.00f);
                state.RenderMode |= RenderMode.Smooth | RenderMode.Solid;

                TraverseNode traverseNode = new TraverseNode(renderAction.RenderObject, renderAction.TopMatrix, graphPath, state);
                traverseNode.WorldSpaceBoundingBox = m_portal.As<IBoundable>().BoundingBox;
                traverseList.Add(traverseNode);
            }

            return renderAction.TraverseState;
        }


        protected override void Render(SceneNode[] graphPath, RenderState renderState, IRenderAction renderAction, Camera camera)
        {
            if (!m_portal.Visible)
            {
                return;
            }

            IVisibleInMode visibleInMode = As<IVisibleInMode>();
            if (visibleInMode != null && visibleInMode.VisibleInMode != LevelEditorApplication.Plugins.GetPlugin<SceneEditor.Modes.SceneEditorModePlugin>().CurrentMode.Name)
            {
                return;
            }
            int depthStatus = Gl.glIsEnabled(Gl.GL_DEPTH_TEST);
            if (depthStatus == Gl.GL_TRUE)
                Gl.glDisable(Gl.GL_DEPTH_TEST);
            
            Matrix4F matrix = renderAction.TopMatrix;
                        Gl.glPushMatrix();
                        Gl.glMultMatrixf(matrix.M);
			// The sphere has radius 1 with 10 slices and 10 stacks in local space, so its drawn
			// size comes from the node matrix.
			Util3D.DrawSphere(1.0, 10, 10, Util3D.RenderStyle.Wireframe);

			Gl.glPopMatrix();

			// Depth testing is restored before the zone lines, so those lines use the depth state
			// that was in effect before.
			if (depthStatus == Gl.GL_TRUE)
				Gl.glEnable(Gl.GL_DEPTH_TEST);

			// Each "zone" child holds a reference. Unresolved references, and targets without an
			// IRenderableNode, draw no line.
			IList<DomObject> electedDomObjects = m_portal.InternalObject.GetChildren("zone");
	
			IRenderableNode portal = InternalObject.CreateInterface<IRenderableNode>();
			foreach (DomObject childDomObject in electedDomObjects)
			{
				IDomObjectReference obref = childDomObject.CreateInterface<IDomObjectReference>();
				if (obref.InternalReference != null)
				{
					IRenderableNode zone = obref.InternalReference.CreateInterface<IRenderableNode>();
					if (zone != null)
					{
			        	Gl.glPushMatrix();
                    	// The line joins the two translations only, ignoring rotation and scale.
                    	// It is drawn outside the node matrix, which was popped above.
                    	Util3D.DrawLine(zone.Translation, portal.Translation, System.Drawing.Color.Turquoise);
						Gl.glPopMatrix();
					}
				}
			}

			base.Render(graphPath, renderState, renderAction, camera);
        }
    }
}

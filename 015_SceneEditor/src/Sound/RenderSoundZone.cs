/*
 * Renders sub sound zones using the same two-pass traversal as the portal renderer, but in red,
 * with the bounding box taken from the SubSoundZone's game object. Render skips drawing when the
 * object's VisibleInMode differs from the editor's current mode. Otherwise it draws a unit
 * wireframe cube shaped by the node matrix, with depth testing temporarily off, and then calls the
 * base renderer.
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
using Pridaren.Games.Editors;

namespace SceneEditor.Sound
{
    class RenderSoundZone : RenderObject
    {
        SubSoundZone m_zone;

        /// <summary>
        /// Pivot transforms are added to those already allowed. m_zone is cached because Traverse
        /// reads its bounding box on every pass.
        /// </summary>
        protected override bool CanAttach(DomObject o)
        {
            IRenderableNode node = this.As<IRenderableNode>();
            node.TransformationType |= TransformationTypes.RotatePivot | TransformationTypes.ScalePivot;

            m_zone = o.CreateInterface<SubSoundZone>();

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
                // Faces are red at half alpha.
                state.SolidColor = new Vec4F(1.0f, 0.0f, 0.0f, 0.5f);
                state.RenderMode |= RenderMode.Smooth | RenderMode.Solid;

                TraverseNode traverseNode = new TraverseNode(renderAction.RenderObject, renderAction.TopMatrix, graphPath, state);
                traverseNode.WorldSpaceBoundingBox = m_zone.As<IBoundable>().BoundingBox;
                traverseList.Add(traverseNode);
            }

            if (needEdgeRender)
            {
                // build render state to use
                RenderState state = new RenderState(originalState);
                state.RenderMode &= ~(RenderMode.Face | RenderMode.Vertex | RenderMode.Textured | RenderMode.Lit | RenderMode.Smooth);

                // Edges are opaque red.
                state.WireframeColor = new Vec4F(1.0f, 0.0f, 0.0f, 1.00f);
                state.RenderMode |= RenderMode.Smooth | RenderMode.Solid;

                TraverseNode traverseNode = new TraverseNode(renderAction.RenderObject, renderAction.TopMatrix, graphPath, state);
                traverseNode.WorldSpaceBoundingBox = m_zone.As<IBoundable>().BoundingBox;
                traverseList.Add(traverseNode);
            }

            return renderAction.TraverseState;
        }

        protected override void Render(SceneNode[] graphPath, RenderState renderState, IRenderAction renderAction, Camera camera)
        {
            // The mode is looked up on every render, so switching editor modes shows or hides
            // zones without reattaching them.
            string currentMode = LevelEditorApplication.Plugins.GetPlugin<SceneEditor.Modes.SceneEditorModePlugin>().CurrentMode.Name;
            IVisibleInMode visibleInMode = As<IVisibleInMode>();
            if (visibleInMode != null && visibleInMode.VisibleInMode != currentMode)
            {
                return;
            }

            Matrix4F matrix = renderAction.TopMatrix;
            // Depth testing is turned off only if it was on, and is turned back on under the same
            // condition.
            int depthStatus = Gl.glIsEnabled(Gl.GL_DEPTH_TEST);
            if (depthStatus == Gl.GL_TRUE)
                Gl.glDisable(Gl.GL_DEPTH_TEST);
            Gl.glPushMatrix();
            Gl.glMultMatrixf(matrix.M);
			// The cube has size 1 in local space, so the zone's extent comes entirely from the
			// node matrix.
			Util3D.DrawCube(1.0f, Util3D.RenderStyle.Wireframe);

			Gl.glPopMatrix();

            if (depthStatus == Gl.GL_TRUE)
                Gl.glEnable(Gl.GL_DEPTH_TEST);

            base.Render(graphPath, renderState, renderAction, camera);
        }
    }
}

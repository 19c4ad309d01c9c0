using System;
using System.Collections.Generic;
using System.Windows.Forms;

using Pridaren.VectorMath;
using Pridaren.Graphics;

using Pridaren.Editors.Commands;
using Pridaren.Dom;
using Pridaren.Dom.Editors;
using Pridaren.Dom.Rendering;

using Pridaren.Games.Viewers;

namespace Pridaren.Games.Editors
{
	/// <summary>
	/// Manipulator that moves the rotation pivot of renderable nodes.
	/// Dragging the translator moves the pivot; holding the snap-to-grid key snaps it to a grid point,
	/// and holding the snap-to-geometry key moves it to a picked point on the scene geometry.
	/// </summary>
	public class TranslatePivotManipulator : RenderObject, IEditorManipulator
	{
		protected override bool CanAttach(DomObject obj)
		{
			return Is<IRenderableNode>();
		}

		/// <summary>
		/// Keys that can be used to activate the snap-to-grid movement.
		/// </summary>
		public static Keys SnapToGridKey
		{
			get { return s_snapGridKey; }
			set { s_snapGridKey = value; }
		}

		/// <summary>
		/// Keys that can be used to hot key to snap to a point.
		/// </summary>
		public static Keys SnapToGeometryKey
		{
			get { return s_snapGeometryKey;}
			set { s_snapGeometryKey = value; }
		}
		
		public override TraverseState Traverse
		(
			Stack<SceneNode> graphPath, 
			IRenderAction action,
			Camera camera, 
			ICollection<TraverseNode> traverseList)
		{
			// Don't draw if node is not visible
			if (!s_node.Visible)
				return TraverseState.Break;
			
			if(s_DontPickSelf)
				return TraverseState.Continue;

			s_translatorControl.Traverse(graphPath, action, traverseList);	

			if(s_renderPivot != null)
				s_renderPivot.Traverse(graphPath, action, camera, traverseList);
			return TraverseState.Continue;
		}
		
		public override void Release()
		{
			Clear();
			base.Release();
		}

		protected override void Render
		(
			SceneNode[] graphPath, 
			RenderState state, 
			IRenderAction action,
			Camera camera
		)
		{
			Matrix4F globalPivotTransform = TransformUtils.CalcPathTransform(graphPath, 1);
			
			Matrix4F TR = CalcTranslationMatrix(globalPivotTransform);

			// Render it centered at the pivot. Use the IHitPlane rendering of the translator.
			s_translatorControl.Render(action, camera, state, TR);

			s_renderPivot.Dispatch(graphPath, state, action, camera);
		}		
						
		public virtual void PickDispatch
		(
			SceneNode[] graphPath, 
			RenderState state, 
			IRenderAction action,
			Camera camera
		)
		{
			Matrix4F globalPivotTransform = TransformUtils.CalcPathTransform(graphPath, 1);
			// Render it centered at the pivot. Use the IHitPlane rendering of the translator.
			Matrix4F TranslateMat = CalcTranslationMatrix(globalPivotTransform);
			s_translatorControl.RenderPick(action, camera, state, TranslateMat);

		}

		public override bool CreateByGraphBuilder
		{
			get { return false; }
		}

		#region Mouse and Keyboard Handling

		/// <summary>
		/// Called when a hit record, or records, occur(s)</summary>
		/// <param name="hits">Hit records</param>
		/// <param name="x">Normalized X: -0.5f less than x less than or equal to 0.5f</param>
		/// <param name="y">Normalized Y: -0.5f less than y less than or equal to 0.5f</param>
		/// <param name="action">Provides context for the hit test</param>
		/// <param name="camera">Camera associated with the viewport in which the hit test occurred</param>
		/// 
		/// Note that the assumption here is that the elements of "graph path" are 1-1 with
		/// nodes at the start of the hit record's stack.
		public virtual void OnHit
		(
			HitRecord[] hits, 
			float x, 
			float y, 
			IRenderAction action,
			Camera camera
		)
		{
		    // The pivot and local transform are captured once per hit so every drag step offsets
		    // from the same starting pivot rather than accumulating from the last step.
		    s_rotatePivot = s_node.RotatePivot;
            s_localTransform = new Matrix4F(s_node.Transform);
            int renderableNodeIndex = -1;
            int i;
            // Finds the first node in the hit path that supports IRenderableNode; if none does the
            // index stays -1 and the path transform below is taken from index 0.
            for (i = 0; i < hits[0].GraphPath.Length && renderableNodeIndex == -1; ++i)
            {
                if (hits[0].GraphPath[i].DomObject.CanCreateInterface<IRenderableNode>())
                    renderableNodeIndex = i;
            }

            Matrix4F globalPivotTransform = new Matrix4F(TransformUtils.CalcPathTransform(hits[0].GraphPath, renderableNodeIndex+1));
            s_globalTransform = CalcTranslationMatrix(globalPivotTransform);
            // World-to-local is the inverse of local times parent pivot transform, so world points
            // and drag deltas can be mapped back into the node's own space before being stored as
            // the pivot.
            s_worldToLocal = new Matrix4F(s_localTransform);
            s_worldToLocal.Mul(s_worldToLocal, globalPivotTransform);
            s_worldToLocal.Invert(s_worldToLocal);
			s_hit = s_translatorControl.OnHit(hits[0], x, y, action, camera,s_globalTransform);
		}

		/// <summary>
		/// Called when a drag occurs in the viewport</summary>
		/// <param name="hits">Hit records</param>
		/// <param name="x">Normalized X: -0.5f less than x less than or equal to 0.5f</param>
		/// <param name="y">Normalized Y: -0.5f less than y less than or equal to 0.5f</param>
		/// <param name="action">Provides context for the hit test</param>
		/// <param name="camera">Camera associated with the viewport in which the hit test occurred</param>
		public virtual void OnDrag
		(
			HitRecord[] hits, 
			float x, 
			float y, 
			IRenderAction action,
			Camera camera
		)
		{
			// A cancelled command, an unbound context, or a drag with no prior OnHit leaves
			// nothing to move, so the drag is ignored.
			if(s_cancelDrag || s_context == null || s_globalTransform == null)
				return;

			s_translatorControl.FreeFormProjection = false;

			// Detect if over a snap point to override any other hit object.
			bool snapGeomHit		= ((Control.ModifierKeys & s_snapGeometryKey) != Keys.None) ||
										(Control.ModifierKeys == s_snapGeometryKey);

			bool snapGridHit		= s_grid != null && (((Control.ModifierKeys & s_snapGridKey) != Keys.None) ||
										(Control.ModifierKeys == s_snapGridKey));

			bool snapVertex = s_editor.SnapVertex;

            if ((snapGeomHit || snapGridHit))
			{
                // Stops Traverse from submitting the translator and pivot while picking, so
                // geometry picks don't hit the manipulator itself.
                s_DontPickSelf = true;
                // we don't want the Translator to handle any of this.
                // We need to move the object's pivot - Move it to the picked thing.
                Vec3F newPivot = new Vec3F();
                bool pickSuccess = false;
                // Snapping only applies when the drag started on a single axis handle; plane or
                // other handles fall back to the normal translator offset.
                if (s_hit == HitElement.Yelement || s_hit == HitElement.Xelement || s_hit == HitElement.Zelement)
                {
                    if (snapGridHit)
                    {
                        newPivot = s_grid.Project(x, y, camera);
                        pickSuccess = true;
                    }
                    else
                    {
                        // Calculate the screen position of the action and the camera
                        int screenX = (int)((x + 0.5f) * action.ViewportWidth);
                        // Normalized y grows upward while screen rows grow downward, so y is
                        // flipped; for example y = 0.25 on a 400 pixel view gives row 100.
                        int screenY = (int)((0.5f - y) * action.ViewportHeight);

                        // Get the last node of the graph, which will be the scene node
                        // for the editor view. This is required to do the picking.
                        Scene nodeAsScene = hits[0].GraphPath[hits[0].GraphPath.Length - 1] as Scene;
                        if (snapVertex)
                        {
                            Ray3F ray = TransformUtils.CreateRay(x, y, camera);

                            Matrix4F viewMatrix = camera.ViewMatrix;
                            Matrix4F invert = new Matrix4F();
                            invert.Invert(viewMatrix);

                            // The camera-space ray is moved into world space with the inverse view
                            // matrix before it is intersected with the scene.
                            ray.Transform(invert); // to model space

                            ICollection<TraverseNode> traverseList = ((IRenderAction)s_editor.ActiveControl.PickAction).BuildTraverseList(camera, nodeAsScene);
                            if (traverseList.Count > 0)
                            {
                                IntersectAction caction = new IntersectAction();
                                Vec3F oimpact; // model space
                                // When the traverse list is empty pickSuccess stays false and the
                                // pivot is left unchanged.
                                pickSuccess = caction.Do(traverseList, ray, out oimpact, out newPivot);
                            }
                        }
                        else
                        {
                            ((IRenderAction)s_editor.ActiveControl.PickAction).Set(action);
                            pickSuccess = s_editor.ActiveControl.PickAction.Intersect(camera, screenX, screenY, nodeAsScene, ref newPivot);
                        }
                    }
                    if (pickSuccess)
                    {
                        // Picked and grid points are world positions and must be converted to
                        // local space, since RotatePivot is stored in local space.
                        s_worldToLocal.Transform(newPivot, out newPivot);
                        TranslateBy(newPivot);
                    }
                }
                else
                {
                    Vec3F t = s_translatorControl.OnDrag(hits[0], x, y, action, camera, s_globalTransform);
                    // Only the direction and length of the delta are converted, not a position, so
                    // the translation of world-to-local is not applied to it.
                    s_worldToLocal.TransformVector(t, out t);
                    TranslateBy(s_rotatePivot + t);
                } 
                s_DontPickSelf = false;
			} 
			else 
			{
				// Standard pivot translation via translator.
				Vec3F t = s_translatorControl.OnDrag(hits[0], x, y, action, camera,s_globalTransform);
				s_worldToLocal.TransformVector(t, out t);
				TranslateBy(s_rotatePivot + t);
			}
		}


		/// <summary>
		/// Called when drag has been completed.
		/// </summary>
		/// <param name="hits">Hit records</param>
		/// <param name="x">Normalized X: -0.5f less than x less than or equal to 0.5f</param>
		/// <param name="y">Normalized Y: -0.5f less than y less than or equal to 0.5f</param>
		/// <param name="action">Provides context for the hit test</param>
		/// <param name="camera">Camera associated with the viewport in which the hit test occurred</param>
		public virtual void OnEndDrag
		(
			HitRecord[] hits, 
			float x, 
			float y, 
			IRenderAction action,
			Camera camera
		)
		{
			// Resets the cancel flag so the next drag can proceed after a cancelled one.
			s_cancelDrag = false;
		}
		#endregion

		/// <summary>
		/// Binds the manipulator to the given editor.</summary>
		/// <param name="editor">Editor to bind to, can be null</param>
		public virtual void Bind(DomEditor editor)
		{
			// All state is static and shared by every instance, so the previous binding is
			// cleared, including its event handler, before rebinding.
			Clear();
			if (editor == null) return;
			s_editor = editor as DesignView;
			s_renderableView = editor as IRenderableView;

			s_context = editor.Context;
			if (s_context == null) return;

			s_context.Recorder.CommandCancelled += Recorder_CommandCancelled;

			IGameDocument doc = editor.Context as IGameDocument;
			if (doc != null)
			{
				IGame game = doc.Game;
				s_grid = game.GridObject;
			}

			s_node = As<IRenderableNode>();
			s_renderPivot = As<RenderRotatePivot>();
		}
		
		void Recorder_CommandCancelled(object sender, EventArgs e)
		{
			// Only cancels raised while this manipulator's own logical command is running abort
			// the drag.
			if (s_doingLogicalCommand)
			{
				s_cancelDrag = true;
				// push the cancel up to the parent editor.
				if(s_renderableView.ActiveControl != null)
					s_renderableView.ActiveControl.DragCancelled = true;
			}
		}

		/// <summary>
		/// Called during drag to set the rotation pivot of the node.
		/// The position given is in local space.
		/// </summary>
		/// <param name="t">New rotation pivot</param>
		void TranslateBy(Vec3F t)
		{
			// The finally clears the flag even if the command throws, so later unrelated cancels
			// are not taken as drag cancels.
			try
			{
				s_doingLogicalCommand = true;
				s_context.Recorder.DoLogicalCommand(() =>
				{
					s_node.RotatePivot = t;
				}, Localization.MovePivot);
			}
			finally
			{
				s_doingLogicalCommand = false;
			}
		}

		/// <summary>
		/// Calculates a pure translation matrix positioned at the node's rotation pivot,
		/// given the node's parent transform.
		/// </summary>
		/// <param name="P">Parent transform</param>
		/// <returns>Translation matrix at the pivot</returns>
		Matrix4F CalcTranslationMatrix(Matrix4F P)
		{
			Matrix4F M = new Matrix4F();
			// Combines the node's transform with the parent, then applies the pivot offset on top,
			// giving the pivot's world position.
			M.Mul(s_node.Transform,P);

			Matrix4F pivotMat = new Matrix4F();
			pivotMat.Set(s_node.RotatePivot);
            M.Mul(pivotMat, M);
			// Orthonormalizing removes scale and shear; only the translation is kept so the handle
			// renders at the pivot unrotated and unscaled.
			M.OrthoNormalize(M);
			return new Matrix4F(M.Translation);
		}

		void Clear()
		{
			if (s_context != null)
			{
				s_context.Recorder.CommandCancelled -= Recorder_CommandCancelled;
				s_context = null;
			}
			s_renderableView = null;
			s_cancelDrag = false;
			s_grid = null;
			s_node = null;
			s_renderPivot = null;
            s_editor = null;
        }

		static DesignView s_editor;
		static IRenderableNode s_node;
		static RenderRotatePivot s_renderPivot;
		static bool s_DontPickSelf = false;
		
		static DomEditorContext s_context;
		static IRenderableView s_renderableView;
		static bool s_cancelDrag = false;
		static bool s_doingLogicalCommand;

		static Matrix4F s_globalTransform;
		static Matrix4F s_localTransform;
		/// <summary>
		/// One translator control is shared by all instances, matching the static state above.
		/// </summary>
		static TranslatorControl s_translatorControl = new TranslatorControl(1);
		static Matrix4F s_worldToLocal;
		static Vec3F s_rotatePivot;

		static IGrid s_grid;
		static HitElement s_hit;
		static Keys s_snapGridKey = Keys.Control;
		static Keys s_snapGeometryKey = Keys.Shift;
	}
}

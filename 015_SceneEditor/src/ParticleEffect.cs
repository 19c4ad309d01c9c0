/*
 * Gives a particle-effect scene object a default editor attribute and draws it in the viewport.
 * RenderParticleEffect picks up the node's IRenderableNode and the game object's IBoundable in
 * CanAttach, and Traverse, Render, the bounding box and visibility all go through them. Traverse
 * queues a solid and/or a wireframe node, each with its own copy of the frame's render state and
 * the shared bounding box. Render then draws a fixed marker with OpenGL: a wireframe cube, three
 * lines and three coloured spheres.
 */
using System;
using System.Collections.Generic;
using Pridaren.Dom;
using Pridaren.Dom.Rendering;
using Pridaren.Graphics;
using Pridaren.Dom.Editors;
using Pridaren.Graphics.OpenGL;
using Pridaren.VectorMath;
using Pridaren.Games.Editors;
using Pridaren.Games.Viewers;
using Microsoft.Win32;
using Pridaren.Pipelines;
using Home.Object;

namespace SceneEditor
{
	//The scene object itself
  /// <summary>
	/// A scene object used for particle effects
	/// </summary>
  public class ParticleEffect : DomObjectInterface
	{
		[DomComplexType("ZALLENIXParticleEffectType", "http://home.soltaza.net/schema/sceneeditor/1_3_0")]
		public static DomComplexType Type = null;

		[DomMetaAttribute("editor", "ZALLENIXParticleEffectType", "http://home.soltaza.net/schema/sceneeditor/1_3_0")]
		public static DomMetaAttribute EditorAttribute = null;

		/// <summary>
		/// Called after this object has been attached to a DomObject
		/// </summary>
		protected override void OnAfterAttach()
		{
			// Only fills the attribute while it still holds its default, so a value loaded from a
			// file is kept.
			InternalObject.SetAttributeIfDefault(EditorAttribute, "sceneeditor");
		}
	}

	public class RenderParticleEffect : RenderObject, IBoundable, IVisible
	{
		private IRenderableNode m_node;
		private IBoundable m_boundable;

		private float m_radius = 1f; 
		private float m_height = 0.01f;
		private Vec4F m_wireframeColor = new Vec4F(1.0f, 1.0f, 1.0f, 1.0f);
		private Vec4F m_solidColor = new Vec4F(1.0f, 0.0f, 1.0f, 1.0f);
		protected RenderState m_renderState = new RenderState();

		#region RenderObject

		/// <summary>
		/// Attaching succeeds only when the object can act as an IRenderableNode. The IBoundable
		/// comes from the IGameObject interface and backs the bounds, binding and visibility
		/// members below.
		/// </summary>
		protected override bool CanAttach(DomObject domObject)
		{
			m_node = As<IRenderableNode>();
			m_boundable = As<IGameObject>() as IBoundable;
			return ( m_node != null );
		}

		#region Traverse
		public override TraverseState Traverse(Stack<SceneNode> graphPath, IRenderAction renderAction, Camera camera, ICollection<TraverseNode> traverseList)
		{
			RenderState state = renderAction.RenderState;
			bool solidActive = ((state.RenderMode & RenderMode.RenderSolid) != 0);
			bool wireframeActive = ((state.RenderMode & RenderMode.RenderWireframe) != 0);
			// Unlike the two flags above, these two read the object's own m_renderState rather
			// than the frame's state. The first is true when that state has both the solid and
			// wireframe bits. The second is true when it has wireframe without solid.
			bool wireframeActiveOnly = ((RenderState.RenderMode & RenderMode.RenderSolid) != 0) && ((RenderState.RenderMode & RenderMode.RenderWireframe) != 0);
			bool solidActiveOnly = ((RenderState.RenderMode & RenderMode.RenderSolid) == 0) && ((RenderState.RenderMode & RenderMode.RenderWireframe) != 0);

			// Create TraverseNodes for everything we want to draw
			if ( solidActive )
			{
				// Create a solid TraverseNode
				RenderState solidState = new RenderState( state );

				// Works on a copy so the frame's shared state is left untouched. Patches,
				// wireframe and highlight are removed so this node draws only solid.
				solidState.RenderMode = solidState.RenderMode & ~(RenderMode.UsingPatches | RenderMode.RenderWireframe | RenderMode.Highlight);

				// Shading stays on only when both the frame's state and the object's own state ask
				// for it.
				if ( ( RenderState.RenderMode & RenderMode.DoShading ) == 0 )
				{
					solidState.RenderMode = solidState.RenderMode & ~RenderMode.DoShading;
				}

				solidState.SolidColor = m_solidColor;
				TraverseNode solidTraverseNode = new TraverseNode( renderAction.RenderObject, renderAction.TopMatrix, graphPath, solidState );
				
				// Set the world space bounding box of the traverse node (very important!)
				// it's important to set this information on the node for sorting purposes
				solidTraverseNode.WorldSpaceBoundingBox = BoundingBox; 
				
				// Add the node to the list
				traverseList.Add( solidTraverseNode );
			}

			// The wireframe copy drops solid, shading, NURBS and patches.
			if ( wireframeActive || wireframeActiveOnly || solidActiveOnly )
			{
				RenderState wireframeState = new RenderState( state );

				wireframeState.RenderMode = wireframeState.RenderMode & ~(RenderMode.UsingPatches | RenderMode.RenderNurbs | RenderMode.DoShading | RenderMode.RenderSolid);
				
				// When the frame itself has no wireframe pass, the node is switched to highlighted
				// wireframe in m_wireframeColor. Otherwise the frame's own wireframe settings are
				// kept.
				if ( wireframeActive == false )
				{
					wireframeState.RenderMode = wireframeState.RenderMode | RenderMode.RenderWireframe | RenderMode.Highlight;
					wireframeState.WireframeColor = m_wireframeColor;
				}

				TraverseNode wireframeTraverseNode = new TraverseNode( renderAction.RenderObject, renderAction.TopMatrix, graphPath, wireframeState );
				
				// Set the world space bounding box of the traverse node (very important!)
				// it's important to set this information on the node for sorting purposes
				wireframeTraverseNode.WorldSpaceBoundingBox = BoundingBox; 
				
				// Add the node to the list
				traverseList.Add( wireframeTraverseNode );
			}


			return renderAction.TraverseState;
		}
		#endregion

		protected override void Render(SceneNode[] graphPath, RenderState state, IRenderAction action, Camera camera)
		{
			// Hidden objects draw nothing. Visible is read through the game object's IBoundable.
			if (Visible == false)
			{
				return;
			}
			else
			{
				Matrix4F m = action.TopMatrix;
				// All three lines start at this point. After the 0.5 lift below, -0.5 + 0.5 puts
				// it at the object's origin, and the sphere ends sit near y = 0.3 + 0.5 = 0.8.
				Vec3F leg2End = new Vec3F(0.0f, -0.5f, 0f);
				Vec3F leg1End = new Vec3F(0.2f, 0.3f, 0.2f);
				Vec3F leg2End2 = new Vec3F(0.2f, 0.3f, -0.2f);
				Vec3F leg3End = new Vec3F(-0.2f, 0.3f, 0f);

				Matrix4F posMat = new Matrix4F(new Vec3F(0.0f, 0.50000f, 0.0f));
				Matrix4F pos1Mat = new Matrix4F(leg1End);
				Matrix4F pos2Mat = new Matrix4F(leg2End2);
				Matrix4F pos3Mat = new Matrix4F(leg3End);

				Tao.OpenGl.Gl.glPushMatrix();

				// The object's world matrix is applied first, then the 0.5 upward offset, so the
				// whole marker moves with the node.
				Tao.OpenGl.Gl.glMultMatrixf( m.M );
				Tao.OpenGl.Gl.glMultMatrixf( posMat.M );

				Tao.OpenGl.Gl.glColor3d( 1, 1, 1 );
				Util3D.DrawCube( 1, Util3D.RenderStyle.Wireframe );
				Util3D.DrawLine( leg2End, leg1End );
				Util3D.DrawLine( leg2End, leg2End2 );
				Util3D.DrawLine( leg2End, leg3End );

				// Each sphere gets its own push/pop pair, so its leg offset applies to that sphere
				// alone and does not add to the next one.
				Tao.OpenGl.Gl.glPushMatrix();
				Tao.OpenGl.Gl.glMultMatrixf( pos1Mat.M );
				Tao.OpenGl.Gl.glColor3d( 0, 1, 0 );
				Util3D.DrawSphere( 0.2, 10, 10, Util3D.RenderStyle.Solid );
				Tao.OpenGl.Gl.glPopMatrix();

				Tao.OpenGl.Gl.glPushMatrix();
				Tao.OpenGl.Gl.glMultMatrixf( pos2Mat.M );
				Tao.OpenGl.Gl.glColor3d( 1, 0, 0 );
				Util3D.DrawSphere( 0.2, 10, 10, Util3D.RenderStyle.Solid );
				Tao.OpenGl.Gl.glPopMatrix();

				Tao.OpenGl.Gl.glPushMatrix();
				Tao.OpenGl.Gl.glMultMatrixf( pos3Mat.M );
				Tao.OpenGl.Gl.glColor3d( 0, 0, 1 );
				Util3D.DrawSphere( 0.2, 10, 10, Util3D.RenderStyle.Solid );
				Tao.OpenGl.Gl.glPopMatrix();

				Tao.OpenGl.Gl.glPopMatrix();
			}
		}

		public Box CalculateBoundingBox()
		{
			// A flat disc-like box: with radius 1 and height 0.01 it spans (-1, -0.005, -1) to (1,
			// 0.005, 1) before the node transform is applied.
			Box result = new Box( new Vec3F(-m_radius, -m_height * 0.5f, -m_radius), new Vec3F( m_radius, m_height * 0.5f, m_radius ) );
			result.Transform( m_node.Transform );
			return (result);
		}

		#endregion


		#region IBoundable Members

		public Box BoundingBox
		{
			get
			{
				return (m_boundable.BoundingBox);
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

		#region IVisible members




		public bool Visible
		{
			get { return m_boundable.Visible; }
			set { m_boundable.Visible = value; }
		}

		#endregion

		


		#region IHighlightable Members

		public Vec4F WireframeColor
		{
			get
			{
				return m_wireframeColor;
			}
			set
			{
				m_wireframeColor = value;
			}
		}

		public Vec4F SolidColor
		{
			get
			{
				return m_solidColor;
			}
			set
			{
				m_solidColor = value;
			}
		}

		#endregion

		#region IHardwareState Members

		/// <summary>
		/// This is the state whose flags Traverse reads for the shading check and the two extra
		/// wireframe conditions.
		/// </summary>
		public RenderState RenderState
		{
			get
			{
				return m_renderState;
			}
		}

		#endregion
	}



}

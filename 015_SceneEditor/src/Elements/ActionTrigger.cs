/*
 * Defines the DOM interface for action trigger nodes and the OpenGL renderer that draws them. The
 * interface exposes the shape and action attributes. When the shape changes, it switches the
 * node's scale mode between per-axis and uniform, then clears and re-adds the property editor's
 * selection. The renderer binds to the interface when it attaches. On each render it reads Shape
 * to choose a unit box, sphere or cylinder, drawn under the current top matrix.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Pridaren.Collections;
using Pridaren.Dom;
using Pridaren.Dom.Editors;
using Pridaren.Dom.Internal;
using Pridaren.Dom.Rendering;
using Pridaren.Editors.Selection;
using Pridaren.Games.Viewers;
using Pridaren.Graphics;
using Pridaren.Graphics.OpenGL;
using Pridaren.VectorMath;
using Pridaren.Games.Editors;
namespace SceneEditor.Elements
{
	/// <summary>
	/// This node is a box (or a sphere) marking a place/region in the world that can experience some action, like spawning/despawning.
	/// </summary>
	public class ActionTrigger : DomObjectInterface
	{
		[DomComplexType( "actionTriggerType", "http://home.soltaza.net/schema/sceneeditor/1_3_0" )]
		public static DomComplexType Type;

		#region Attribute definitions
		[DomMetaAttribute( "action", "actionTriggerType", "http://home.soltaza.net/schema/sceneeditor/1_3_0" )]
		public static DomMetaAttribute ActionAttribute;

		[DomMetaAttribute( "shape", "actionTriggerType", "http://home.soltaza.net/schema/sceneeditor/1_3_0" )]
		public static DomMetaAttribute ShapeAttribute;
		#endregion

		/// <summary>
		/// Writes a shape before the base class decides whether to attach, so the renderer's
		/// per-frame comparisons against shape names have a value to read from the start.
		/// </summary>
		protected override bool CanAttach( DomObject domObject )
		{
			// Set defaults for newly added ActionTriggers
			InternalObject.SetAttribute( "shape", "box" );

			return base.CanAttach( domObject );
		}

		protected override void OnAttributeChanged( AttributeEventArgs e )
		{
			if( e.MetaAttribute.Name == "shape" )
			{
				IRenderableNode irn = this.InternalObject.CreateInterface<IRenderableNode>();
				// For a sphere, the per-axis Scale flag is cleared and UniformScale is set. Any
				// other value, such as box or cylinder, gets the reverse.
				if( e.NewValue.ToString() == "sphere" )
				{
					irn.TransformationType = irn.TransformationType & ~TransformationTypes.Scale; //remove S from SRT
					irn.TransformationType = irn.TransformationType | TransformationTypes.UniformScale; //make sure we have this (we want it)
					// X alone becomes the uniform scale. For example, a scale of (2, 3, 4) becomes
					// (2, 2, 2), so a box turned into a sphere keeps its X size.
					float newScale = irn.Scale.X;
					irn.Scale = new Vec3F( newScale, newScale, newScale );  //make X,Y,Z the same for the uniform scale.
				}
				else
				{ // e.g. "box"
					irn.TransformationType = irn.TransformationType | TransformationTypes.Scale; //make sure S is there.
					irn.TransformationType = irn.TransformationType & ~TransformationTypes.UniformScale;//remove it
				}

				//Do bad reload to get rs manipulator changes behaviour
				DomPropertyEditor propEd = LevelEditorApplication.Plugins.GetPlugin<DomPropertyEditor>();
				// The paths are copied into an array before the selection is cleared, so the same
				// paths can be added back in the same order.
				Multiselection<Path<DomObject>> currentSel = propEd.Context.Selection;
				Path<DomObject>[] pathArray = new Path<DomObject>[currentSel.Count];
				currentSel.CopyTo( pathArray, 0 );
				currentSel.Clear();
				foreach( Path<DomObject> path in pathArray )
				{
					currentSel.Add( path );
				}
			}
		}

		/// <summary>
		/// Read fresh from the attribute on every call; RenderActionTrigger reads it up to three
		/// times per frame while choosing a shape.
		/// </summary>
		public string Shape
		{
			get
			{
				return this.InternalObject.GetAttribute( "shape" ).ToString();
			}
		}

		public string Action
		{
			get
			{
				return this.InternalObject.GetAttribute( "action" ).ToString();
			}
		}
	}// ActionTrigger

	/// <summary>
	/// Draws an action trigger as a solid unit primitive, so its size and placement come entirely
	/// from the top matrix and the node's scale sets the trigger's extent. A shape other than box,
	/// sphere or cylinder draws nothing, but base rendering still runs.
	/// </summary>
	internal class RenderActionTrigger : Pridaren.Dom.Rendering.RenderObject
	{
		private ActionTrigger m_actionTrigger;
		protected override bool CanAttach( Pridaren.Dom.DomObject domObject )
		{
			m_actionTrigger = domObject.CreateInterface<ActionTrigger>();
			return base.CanAttach( domObject );
		}

		protected override void Render( Pridaren.Dom.Rendering.SceneNode[] graphPath, Pridaren.Graphics.RenderState renderState, Pridaren.Dom.Rendering.IRenderAction renderAction, Pridaren.Graphics.Camera camera )
		{
			Pridaren.VectorMath.Matrix4F mat = renderAction.TopMatrix;
			// The push and pop pair keeps the multiplied matrix from carrying over into later
			// drawing.
			Tao.OpenGl.Gl.glPushMatrix();
			Tao.OpenGl.Gl.glMultMatrixf( mat.M );
			if( m_actionTrigger.Shape == "box" )
			{
				Pridaren.Graphics.OpenGL.Util3D.DrawCube( 1.0f, Pridaren.Graphics.OpenGL.Util3D.RenderStyle.Solid );
			}
			else if( m_actionTrigger.Shape == "sphere" )
			{
				Pridaren.Graphics.OpenGL.Util3D.DrawSphere( 1.0, 20, 20, Pridaren.Graphics.OpenGL.Util3D.RenderStyle.Solid );
			}
			else if( m_actionTrigger.Shape == "cylinder" )
			{
				Pridaren.Graphics.OpenGL.Util3D.DrawCylinder( 1.0f, 1.0f, 20, 20, Pridaren.Graphics.OpenGL.Util3D.RenderStyle.Solid );
			}
			Tao.OpenGl.Gl.glPopMatrix();
			base.Render( graphPath, renderState, renderAction, camera );
		}
	} // RenderActionTrigger
}//SceneEditor.Elements

using System;
using System.Collections.Generic;

using Tao.OpenGl;

using Pridaren.Dom;
using Pridaren.Dom.Rendering;
using Pridaren.Games.Viewers;
using Pridaren.Graphics;
using Pridaren.VectorMath;

namespace Pridaren.Games.Editors
{
	/// <summary>
	/// Marker is a DOM object that represents an important point using a location
	/// transform.  An object of this type can be shown or hidden and it is drawn
	/// as a small square at its location.
	/// </summary>
	public class Marker : RenderObject, IRenderableNode, IBoundable, IDomObjectInterface
	{
		/// <summary>Dom complex type associated with a marker.</summary>
		[DomComplexType("markerType", "gap")]
		public static DomComplexType Type;
		/// <summary>Dom meta element associated with position.</summary>
		[DomMetaElement("position", "markerType", "gap")]
		public static DomMetaElement PositionElement;

		/// <summary>
		/// Gets the position object of this <see cref="Marker"/>.
		/// </summary>
		public DomObject PositionObject
		{
			get
			{
				return InternalObject.GetOrCreateChild(PositionElement);
			}
		}

		/// <summary>
		/// Gets or sets the transform of this <see cref="Marker"/>.
		/// </summary>
		public Matrix4F Transform
		{
			get
			{
				return Matrix4F.CreateTranslation(Translation);
			}
			// A marker cannot take a full matrix, because it has no rotation or scale to hold one.
			set
			{
				throw new Exception(Localization.Transform);
			}
		}
		/// <summary>
		/// Gets or sets the translation of this <see cref="Marker"/>.
		/// </summary>
		public Vec3F Translation
		{
			get
			{
				return base.InternalObject.GetOrCreateChild (Marker.PositionElement).GetVector ();
			}
			set
			{
				DomObject position = base.InternalObject.GetOrCreateChild(Marker.PositionElement);
				position.SetVector(value);
			}
		}
		/// <summary>
		/// Gets or sets the rotation of this <see cref="Marker"/>.
		/// </summary>
		public Vec3F Rotation
		{
			get
			{
				throw new Exception (Localization.Transform);
			}
			set
			{
				throw new Exception (Localization.Transform);
			}
		}
		/// <summary>
		/// Gets or sets the scale of this <see cref="Marker"/>.
		/// </summary>
		public Vec3F Scale
		{
			get
			{
				throw new Exception (Localization.Transform);
			}
			set
			{
				throw new Exception (Localization.Transform);
			}
		}
		/// <summary>
		/// Gets or sets the location of the scale pivot relative to the object origin.
		/// </summary>
		public Vec3F ScalePivot
		{
			get
			{
				throw new Exception (Localization.Transform);
			}
			set
			{
				throw new Exception (Localization.Transform);
			}
		}
		/// <summary>
		/// Gets or sets the translation of the scale pivot.
		/// </summary>
		public Vec3F ScalePivotTranslation
		{
			get
			{
				throw new Exception (Localization.Transform);
			}
			set
			{
				throw new Exception (Localization.Transform);
			}
		}
		/// <summary>
		/// Gets or sets the location of the rotate pivot relative to the object origin.
		/// </summary>
		public Vec3F RotatePivot
		{
			get
			{
				throw new Exception (Localization.Transform);
			}
			set
			{
				throw new Exception (Localization.Transform);
			}
		}
		/// <summary>
		/// Gets or sets the translation of the rotate pivot.
		/// </summary>
		public Vec3F RotatePivotTranslation
		{
			get
			{
				throw new Exception (Localization.Transform);
			}
			set
			{
				throw new Exception (Localization.Transform);
			}
		}

		#region IGuiTransform Members

		/// <summary>
		/// Gets or sets the transformation flags. A <see cref="Marker"/> only supports
		/// translation and ignores any value that is set.
		/// </summary>
		public TransformationTypes TransformationType
		{
			get
			{
				return TransformationTypes.Translation;
			}
			// Set values are ignored, so the flags always read as translation only.
			set
			{
			}
		}

		/// <summary>
		/// Binds an operator to the transform attribute on this transform. The
		/// operator will be connected in the last slot on the matrix compose
		/// operator.
		/// </summary>
		///<param name="constraint">The IList to append the complete transform value to.</param>
		public void BindTransform(IList<DomObject> constraint)
		{
			throw new Exception(Localization.Transform);
		}

		/// <summary>
		/// Binds an operator to the translate element found on this
		/// transform. The operator will be connected in the transform element.
		/// </summary>
		/// <param name="constraint">An IList that will have the translate component appended to it.</param>
		public void BindTranslation(IList<DomObject> constraint)
		{
			constraint.Add(InternalObject.GetOrCreateChild(Marker.PositionElement));
		}

		/// <summary>
		/// Binds an operator to the rotate element found on this transform. The
		/// operator will be connected in the matrix compose operator.
		/// </summary>
		///<param name="constraint">An IList that will have the rotate component appended to it.</param>
		public void BindRotation(IList<DomObject> constraint)
		{
			throw new Exception(Localization.Transform);
		}

		/// <summary>
		/// Binds an operator to the scale element found on this transform. The
		/// operator will be connected in the matrix compose operator.
		/// </summary>
		///<param name="constraint">An IList that will have the scale component appended to it.</param>
		public void BindScale(IList<DomObject> constraint)
		{
			throw new Exception(Localization.Transform);
		}

		/// <summary>
		///  Binds an operator to the rotate pivot element found on this transform. The
		/// operator will be connected in the matrix compose operator.
		/// </summary>
		/// <param name="constraint">An IList that will have the rotate pivot component appended to it.</param>
		public void BindRotatePivot(IList<DomObject> constraint)
		{
			throw new Exception(Localization.Transform);
		}

		/// <summary>
		/// Binds an operator to the scale pivot element found on this transform. The
		/// operator will be connected in the matrix compose operator.
		/// </summary>
		/// <param name="constraint">An IList that will have the scale pivot component appended to it.</param>
		public void BindScalePivot(IList<DomObject> constraint)
		{
			throw new Exception(Localization.Transform);
		}

		/// <summary>
		/// Binds an operator to the rotate pivot tanslation element found on this transform.
		/// The operator will be connected in the matrix compose operator.
		/// </summary>
		/// <param name="constraint">An IList that will have the rotate pivot translation component appended to it.</param>
		public void BindRotatePivotTranslation(IList<DomObject> constraint)
		{
			throw new Exception(Localization.Transform);
		}

		/// <summary>
		/// Binds an operator to the scale pivot tanslation element found on this transform.
		/// The operator will be connected in the matrix compose operator.
		/// </summary>
		/// <param name="constraint">An IList that will have the scale pivot translation component appended to it.</param>
		public void BindScalePivotTranslation(IList<DomObject> constraint)
		{
			throw new Exception(Localization.Transform);
		}

		#endregion

		#region IGuiBoundable Members

		public Box CalculateBoundingBox()
		{
			return BoundingBox;
		}

		/// <summary>
		/// Gets or sets the bounding box of this <see cref="Marker"/>.
		/// </summary>
		public Box BoundingBox
		{
			// A near-zero box around the position, about 0.000001 in each direction, gives the
			// marker a point-sized extent for picking and framing.
			get
			{
				Vec3F center = Translation;
				return new Box (center - m_epsilon, center + m_epsilon);
			}
			set
			{
				//do nothing
			}
		}

		/// <summary>
		/// Appends the local axis aligned bounding box we want to evaluate to the
		/// constraints.
		/// </summary>
		/// <param name="constraint">An IList node to add our bounding box value to.</param>
		public void BindBoundingBox(IList<DomObject> constraint)
		{
			// Uses GetChild rather than GetOrCreateChild, so a marker with no position element yet
			// passes whatever GetChild returns for a missing child.
			constraint.Add(InternalObject.GetChild(PositionElement));
		}

		/// <summary>
		/// Unbind the local axis aligned bounding box so we no longer evaluate it.
		/// </summary>
		/// <param name="constraint">An IList node to remove our bounding box value from.</param>
		public void UnbindBoundingBox(IList<DomObject> constraint)
		{
			constraint.Remove(InternalObject.GetChild(PositionElement));
		}

		#endregion

		#region IGuiRenderable Members

		bool m_visibile = true;
		public bool Visible
		{
			get { return m_visibile; }
			set { m_visibile = value; }
		}

		#endregion

		#region RenderObject Members

		public void BindInputDataSet(IList<DomObject> constraint)
		{
		}

		public override bool Init(SceneNode node)
		{
			return true;
		}

		/// <summary>
		/// Adds one render pass for manipulators, drawn solid yellow, and one for annotations,
		/// drawn unshaded. When both modes are on, the marker is drawn twice. Both passes clear the
		/// depth buffer and turn off depth testing, so the marker stays visible through geometry.
		/// </summary>
		public override TraverseState Traverse(Stack<SceneNode> graphPath, IRenderAction action, Camera camera, ICollection<TraverseNode> list)
		{
			RenderState renderState = action.RenderState;
			if ((renderState.RenderMode & RenderMode.ShowManipulators) != 0)
			{
				RenderState state = new RenderState(renderState);
				state.RenderMode |= RenderMode.ClearZBuffer;
				state.RenderMode &= ~(RenderMode.DepthTest|RenderMode.Outline);
				state.SolidColor = new Vec4F(1, 1, 0, 1);
				TraverseNode node = new TraverseNode(action.RenderObject, action.TopMatrix, graphPath, state);
				list.Add(node);
			}
			if ((renderState.RenderMode & RenderMode.ShowAnnotations) != 0)
			{
				RenderState state = new RenderState(renderState);
				state.RenderMode |= RenderMode.ClearZBuffer;
				state.RenderMode &= ~(RenderMode.DepthTest|RenderMode.Shaded);
				TraverseNode node = new TraverseNode(action.RenderObject, action.TopMatrix, graphPath, state);
				list.Add(node);
			}
			return TraverseState.Continue;
		}

		protected override void Render(SceneNode[] graphPath, RenderState state, IRenderAction action, Camera camera)
		{
			if (m_visibile)
			{
				float dx, dy;
				// The square is scaled from the world size of the view at the marker. With dx = 9
				// world units, the half-size is 0.1, so the marker keeps about the same size on
				// screen at any zoom.
				TransformUtils.CalcWorldDimensions(camera, action.TopMatrix, out dx, out dy);

				// Only the translation of the model-view matrix is used, with the identity loaded
				// first. The square is therefore always drawn facing the camera and is never
				// rotated or scaled by the parent transform.
				Matrix4F markerMat = new Matrix4F();
				markerMat.Mul(action.TopMatrix, camera.ViewMatrix);
				Gl.glPushMatrix();
				Gl.glLoadIdentity();
				// Elements 12 to 14 are the translation part of the combined matrix.
				Gl.glTranslatef(markerMat.M[12], markerMat.M[13], markerMat.M[14]);
				RenderRectanle(dx / 90.0f, Gl.GL_POLYGON);
				Gl.glPopMatrix();
			}
		}

		/// <summary>
		/// Draws a square with corners at plus and minus s in the XY plane, centred on the origin.
		/// </summary>
		void RenderRectanle(float s, int drawMode)
		{
			Gl.glBegin(drawMode);
			Gl.glVertex3f(s, -s, 0);
			Gl.glVertex3f(s,  s, 0);
			Gl.glVertex3f(-s,  s, 0);
			Gl.glVertex3f(-s, -s, 0);
			Gl.glEnd();
		}

		#endregion
		/// <summary>
		/// This half-size is shared by all markers and sets the extent of the bounding box.
		/// </summary>
		static Vec3F m_epsilon = new Vec3F (0.000001f, 0.000001f, 0.000001f);
	}
}

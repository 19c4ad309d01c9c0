/*
 * Builds the property grid entries for game objects, choosing which transform values to expose
 * from the TransformationTypes flags of the object's IRenderableNode. Each exposed value is a
 * descriptor bound to one child element of the game object, grouped under Transform or Pivots.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using Pridaren.Dom;
using Pridaren.Dom.Editors;
using Pridaren.VectorMath;
using Pridaren.Games.Viewers;
using Pridaren.Controls.PropertyEditing;
using Pridaren.Editors.PropertyEditing;
using Pridaren.Dom.Editors.Internal;


namespace Pridaren.Games.Editors.Internal
{
	public class GameObjectProperties : DomTypeDescriptorInterface
	{
		protected override bool CanAttach(DomObject domObject)
		{
			return GameObject.Type.IsAssignableFrom(domObject.Type);
		}

		public override IEnumerable<PropertyDescriptor> GetPropertyDescriptors()
		{
			DomMetaAttribute nameAttribute = GameObject.NameAttribute;
			DomMetaAttribute visibilityAttribute = GameObject.VisibilityAttribute;

			List<PropertyDescriptor> list = new List<PropertyDescriptor>();
			IRenderableNode transform = InternalObject.CreateInterface<IRenderableNode>();
			// Each flag adds at most one descriptor; for example, Translation|Scale|UniformScale
			// yields a translation entry with the x/y/z editor and a scale entry using
			// UniformFloatArrayConverter.
			TransformationTypes types = transform.TransformationType;

			// One editor instance and one converter instance are shared by every three-component
			// descriptor below.
			NumericTupleEditor editor = new NumericTupleEditor(typeof(float), new string[] { "x", "y", "z" });
			FloatArrayConverter converter = new FloatArrayConverter();

			if ((types & TransformationTypes.Translation) != 0)
			{
				list.Add(new ChildValuePropertyDescriptor(Localization.Translation2, GameObject.TranslateElement,
					"Transform", Localization.Translation, false, editor, converter));
			}
			if ((types & TransformationTypes.Rotation) != 0)
			{
				ChildValuePropertyDescriptor descriptor = new ChildValuePropertyDescriptor(Localization.Rotation2, GameObject.RotateElement,
					"Transform", Localization.Rotation, false, editor, converter);
				// Rotation values pass through a RadiansPropertyTransform between the stored
				// element and the grid.
				descriptor.PropertyTransform = new RadiansPropertyTransform();
				list.Add(descriptor);
			}
			if ((types & TransformationTypes.Scale) != 0)
			{
				if ((types & TransformationTypes.UniformScale) == 0)
				{
					list.Add(new ChildValuePropertyDescriptor(Localization.Scale, GameObject.ScaleElement,
						"Transform", Localization.ObjectScale, false, editor, converter));
				}
				else
				{
					// Uniform scale gets no tuple editor and uses UniformFloatArrayConverter in
					// place of the shared x/y/z converter.
					list.Add(new ChildValuePropertyDescriptor(Localization.Scale, GameObject.ScaleElement,
						"Transform", Localization.ObjectScale, false, null, new UniformFloatArrayConverter()));
				}

			}
			if ((types & TransformationTypes.RotatePivot) != 0)
			{
				list.Add(new ChildValuePropertyDescriptor(Localization.RotatePivot, GameObject.RotatePivotElement,
					"Pivots", Localization.RotatePivot, false, editor, converter));
			}
			if ((types & TransformationTypes.ScalePivot) != 0)
			{
				list.Add(new ChildValuePropertyDescriptor(Localization.ScalePivot, GameObject.ScalePivotElement,
					"Pivots", Localization.ScalePivot, false, editor, converter));
			}

			return list;
		}
	}
}

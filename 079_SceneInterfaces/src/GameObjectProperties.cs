/*
 * Builds the property-grid entries for a game object's transform. The flags reported by its
 * renderable node decide which of translation, rotation, scale and the two pivots are shown. Each
 * entry edits one child element of the game object through an editor and converter pair, and
 * rotation uses a scaled pair.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Pridaren.Dom.Editors;
using Pridaren.Dom;
using Pridaren.Editors.PropertyEditing;
using Pridaren.Editors.Services;
using Pridaren.Games.Viewers;
using Pridaren.Games.Editors;
using Pridaren.Controls.PropertyEditing;
using Pridaren.VectorMath;
using Pridaren.Editors.Models;
namespace SceneInterfaces
{
	public class GameObjectProperties : DomTypeDescriptorInterface
	{
		/// <summary>
		/// Attaches only to DOM objects whose type is the game object type or one derived from it.
		/// </summary>
		protected override bool CanAttach( DomObject domObject )
		{
			return GameObject.Type.IsAssignableFrom( domObject.Type );
		}

		public override IEnumerable<PropertyDescriptor> GetPropertyDescriptors()
		{
			List<PropertyDescriptor> list = new List<PropertyDescriptor>();

			IRenderableNode renderable = InternalObject.CreateInterface<IRenderableNode>();
			// Each flag test below needs all bits of that flag to be set, so a flag made of
			// several bits is shown only when every one of them is present.
			TransformationTypes type = renderable.TransformationType;
			NumericTupleEditor vector = new NumericTupleEditor(typeof(float),  new string[] { "x", "y", "z" } );
			NumericTupleEditor angle = new NumericTupleEditor(typeof(float),  new string[] { "x", "y", "z" } );
			// 57.29577951308232 is 180/π. Only rotation gets this factor, on both its editor and
			// its converter, while translation, scale and the pivots share the unscaled vector
			// editor and floats converter.
			angle.ScaleFactor = 57.29577951308232;
			FloatArrayConverter floats = new FloatArrayConverter();
			FloatArrayConverter floatAngles = new FloatArrayConverter();
			floatAngles.ScaleFactor = 57.29577951308232;

			if((type & TransformationTypes.Translate ) == TransformationTypes.Translate)
			{
				list.Add(new ChildValuePropertyDescriptor(ApplicationLocalisation.Instance.GetPhrase("Game Object Translation"), GameObject.TranslateElement, ApplicationLocalisation.Instance.GetPhrase("Transform"), ApplicationLocalisation.Instance.GetPhrase("Translation"), false, vector, floats));
			}
			if((type & TransformationTypes.Rotate ) == TransformationTypes.Rotate)
			{
				list.Add(new ChildValuePropertyDescriptor(ApplicationLocalisation.Instance.GetPhrase("Game Object Rotation"), GameObject.RotateElement, ApplicationLocalisation.Instance.GetPhrase("Transform"), ApplicationLocalisation.Instance.GetPhrase("Rotation"), false, angle, floatAngles));
			}
			if((type & TransformationTypes.Scale ) == TransformationTypes.Scale)
			{
				// When uniform scale is fully flagged, the scale entry gets no tuple editor and
				// uses a uniform converter instead of the x, y, z editor.
				if((type & (TransformationTypes.UniformScale)) != TransformationTypes.UniformScale)
					list.Add(new ChildValuePropertyDescriptor(ApplicationLocalisation.Instance.GetPhrase("Game Object Scale"), GameObject.ScaleElement, ApplicationLocalisation.Instance.GetPhrase("Transform"), ApplicationLocalisation.Instance.GetPhrase("Scale"), false, vector, floats));
				else
					list.Add(new ChildValuePropertyDescriptor(ApplicationLocalisation.Instance.GetPhrase("Game Object Scale"), GameObject.ScaleElement, ApplicationLocalisation.Instance.GetPhrase("Transform"), ApplicationLocalisation.Instance.GetPhrase("Scale"), false, null, new UniformFloatArrayConverter()));
			}
			if((type & TransformationTypes.RotatePivot ) == TransformationTypes.RotatePivot)
			{
				list.Add(new ChildValuePropertyDescriptor(ApplicationLocalisation.Instance.GetPhrase("Rotate Pivot"), GameObject.RotatePivotElement, ApplicationLocalisation.Instance.GetPhrase("Pivots"), ApplicationLocalisation.Instance.GetPhrase("Rotate Pivot"), false, vector, floats));
			}
			if((type & TransformationTypes.ScalePivot ) == TransformationTypes.ScalePivot)
			{
				list.Add(new ChildValuePropertyDescriptor(ApplicationLocalisation.Instance.GetPhrase("Scale Pivot"), GameObject.ScalePivotElement, ApplicationLocalisation.Instance.GetPhrase("Pivots"), ApplicationLocalisation.Instance.GetPhrase("Scale Pivot"), false, vector, floats));
			}

			// Entries always come in the same order: translation, rotation, scale, rotate pivot,
			// scale pivot. The first three fall under the localised Transform category and the
			// pivots under Pivots.
			return list;
		}
	}
}

/*
 * Keeps a look-at path anchored at the origin, with the same pattern as the camera path. Inserting
 * a path child makes this object listen to the path, its translate and its first point's position,
 * zeroing both. Later non-zero changes to any translate or to that point are reset to zero. Only
 * path children are shown in the hierarchy.
 */
using System;
using System.Collections.Generic;
using Pridaren.Dom;
using Pridaren.Graphics;
using Pridaren.VectorMath;
using Home.Object;
using Pridaren.Dom.Editors;

namespace SceneEditor
{
	public class HomeCameraLookAt : DomObjectInterface, IHierarchical
	{
		/// <summary>
		/// cameraLookAt object complexType.
		/// </summary>
		[DomComplexType("cameraLookAtType", SceneEditorNamespace.Version_1_3_0)]
		public static DomComplexType Type;

		[DomMetaElement("path", "cameraLookAtType", SceneEditorNamespace.Version_1_3_0)]
		public static DomMetaElement PathElement;

		/// <summary>
		/// Position of the inserted path's first point, compared by reference in OnValueChanged.
		/// </summary>
		private DomObject m_originPoint;

		IEnumerable<DomObject> IHierarchical.GetChildren()
		{
			List<DomObject> result = new List<DomObject>();
			result.AddRange(InternalObject.GetChildren(PathElement));
			return result;
		}

		protected override void OnValueChanged(ValueEventArgs e)
		{
			float[] zero = new float[] { 0.0f, 0.0f, 0.0f };
			DomObject path = InternalObject.GetChild(PathElement);
			// Any translate-named object that reports here is reset, not only the path's.
			if (e.DomObject.MetaElement.Name == "translate")
			{
				float[] parentTranslate = e.DomObject.Value as float[];
				if (parentTranslate[0] != zero[0] || parentTranslate[1] != zero[1] || parentTranslate[2] != zero[2])
				{
					e.DomObject.Value = zero;
				}
			}

			if (e.DomObject == m_originPoint)
			{
				DomObject childTranslate = e.DomObject;
				float[] positionTranslate = childTranslate.Value as float[];
				if (positionTranslate[0] != zero[0] || positionTranslate[1] != zero[1] || positionTranslate[2] != zero[2])
				{
					childTranslate.Value = zero;
				}
			}
			base.OnValueChanged(e);
		}

		protected override void OnChildInserted(ChildEventArgs e)
		{
			if (e.NewChild.MetaElement == PathElement)
			{
				float[] zero = new float[] { 0.0f, 0.0f, 0.0f };
				e.NewChild.AddListener(this.InternalObject);
				DomObject parentTranslate = e.NewChild.GetChild("translate");
				parentTranslate.Value = zero;
				parentTranslate.AddListener(this.InternalObject);
				List<DomObject> points = new List<DomObject>();
				points.AddRange(e.NewChild.GetChildren("point"));
				// Requires at least one point child; an empty path throws
				// ArgumentOutOfRangeException at points[0].
				DomObject pointPosition = points[0].GetChild("position");
				pointPosition.Value = zero;
				pointPosition.AddListener(this.InternalObject);
				m_originPoint = pointPosition;
			}
			base.OnChildInserted(e);
		}
	}
}

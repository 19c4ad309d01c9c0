/*
 * Keeps a camera path anchored at the origin. When a path child is inserted, the camera listens to
 * the path, its translate child and its first point's position, setting both to zero. Any later
 * change to a translate or to that point's position is forced back to zero. Removing the path
 * unregisters the listeners and forgets the point. For the hierarchy, path children come before
 * lookat children.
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
	public class HomeCamera : DomObjectInterface, IHierarchical
	{
		/// <summary>
		/// homeCamera object complexType.
		/// </summary>
		[DomComplexType("cameraType", SceneEditorNamespace.Version_1_3_0)]
		public static DomComplexType Type;

		[DomMetaElement("path", "cameraType", SceneEditorNamespace.Version_1_3_0)]
		public static DomMetaElement PathElement;

		[DomMetaElement("lookat", "cameraType", SceneEditorNamespace.Version_1_3_0)]
		public static DomMetaElement LookAtElement;

		/// <summary>
		/// Position object of the current path's first point; null when no path is attached.
		/// </summary>
		private DomObject m_originPoint;

		IEnumerable<DomObject> IHierarchical.GetChildren()
		{
			List<DomObject> result = new List<DomObject>();
			result.AddRange(InternalObject.GetChildren(PathElement));
			result.AddRange(InternalObject.GetChildren(LookAtElement));
			return result;
		}

		protected override void OnValueChanged(ValueEventArgs e)
		{
			float[] zero = new float[] { 0.0f, 0.0f, 0.0f };
			DomObject path = InternalObject.GetChild(PathElement);
			// Applies to any translate-named object that reports here, not only the path's own.
			if (e.DomObject.MetaElement.Name == "translate")
			{
				float[] parentTranslate = e.DomObject.Value as float[];
				// Writing only when a component is non-zero means the change raised by writing
				// zero falls through without another write.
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
				// Requires the path to have at least one point child; otherwise points[0] throws
				// ArgumentOutOfRangeException.
				DomObject pointPosition = points[0].GetChild("position");
				pointPosition.Value = zero;
				pointPosition.AddListener(this.InternalObject);
				m_originPoint = pointPosition;
			}
			base.OnChildInserted(e);
		}

		protected override void OnChildRemoved(ChildEventArgs e)
		{
			if (e.OldChild.MetaElement == PathElement)
			{
				DomObject parentTranslate = e.OldChild.GetChild("translate");
				parentTranslate.RemoveListener(this.InternalObject);
				List<DomObject> points = new List<DomObject>();
				points.AddRange(e.OldChild.GetChildren("point"));
				// Unregisters the same translate and first-point position that were registered on
				// insert.
				DomObject pointPosition = points[0].GetChild("position");
				pointPosition.RemoveListener(this.InternalObject);
				m_originPoint = null;
			}
			base.OnChildRemoved(e);
		}
	}
}

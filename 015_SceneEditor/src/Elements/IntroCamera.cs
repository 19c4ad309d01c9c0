/*
 * Lists an intro camera's children for hierarchy views, in a fixed order: every start_camera child
 * first, then every end_camera child.
 */
using System;
using System.Collections.Generic;
using Pridaren.Dom;
using Pridaren.Dom.Editors;

namespace SceneEditor.Elements
{
	/// <summary>
	/// Represents the IntroCamera object.
	/// </summary>
	public class IntroCamera : DomObjectInterface, IHierarchical
	{
		/// <summary>
		/// IntroCamera object complexType.
		/// </summary>
		[DomComplexType("introCameraType", SceneEditorNamespace.Version_1_3_0)]
		public static DomComplexType Type;

		[DomMetaElement("start_camera", "introCameraType", SceneEditorNamespace.Version_1_3_0)]
		public static DomMetaElement StartCameraElement;

		[DomMetaElement("end_camera", "introCameraType", SceneEditorNamespace.Version_1_3_0)]
		public static DomMetaElement EndCameraElement;

		/// <summary>
		/// A new list is built on each call, so callers may change it without touching the node.
		/// </summary>
		IEnumerable<DomObject> IHierarchical.GetChildren()
		{
			List<DomObject> result = new List<DomObject>();
			result.AddRange(InternalObject.GetChildren(StartCameraElement));
			result.AddRange(InternalObject.GetChildren(EndCameraElement));
			return result;
		}
	}
}

/*
 * Exposes a behavior object's name and its three lists of references: statecharts, scripts and
 * event dictionaries. GetChildren returns the objects those references point at, not the reference
 * elements themselves.
 */
using System;
using System.Collections.Generic;

using Pridaren.VectorMath;
using Pridaren.Dom;
using Pridaren.Dom.Editors;
using Pridaren.Editors;
using Pridaren.Editors.Plugins;

namespace Pridaren.Games.Editors.Statecharts
{
	public class Behavior : DomObjectInterface, IBehavior
	{
		#region Type Information

		[DomComplexType("behaviorType", "gap")]
		public static DomComplexType Type;

		[DomMetaElement("statecharts", "behaviorType", "gap")]
		public static DomMetaElement StatechartsElement;

		[DomMetaElement("scripts", "behaviorType", "gap")]
		public static DomMetaElement ScriptsElement;

		[DomMetaElement("events", "behaviorType", "gap")]
		public static DomMetaElement EventsElement;

		/// <summary>
		/// Accepts objects of the behavior type or of a type derived from it.
		/// </summary>
		protected override bool CanAttach(DomObject domObject)
		{
			return Type.IsAssignableFrom(domObject.Type);
		}

		#endregion

		public string Name
		{
			// Looks the attribute up by the string "name" rather than through a static metadata
			// field.
			get { return InternalObject.GetAttribute("name") as string; }
			set { InternalObject.SetAttribute("name", value); }
		}

		public IList<IDomObjectReference> Statecharts
		{
			get { return GetChildren<IDomObjectReference>(StatechartsElement); }
		}

		public IList<IDomObjectReference> Scripts
		{
			get { return GetChildren<IDomObjectReference>(ScriptsElement); }
		}

		public IList<IDomObjectReference> EventDictionaries
		{
			get { return GetChildren<IDomObjectReference>(EventsElement); }
		}
		
		public override IEnumerable<DomObject> GetChildren()
		{
			List<DomObject> list = new List<DomObject>();

			// Statechart targets come first, then scripts, then event dictionaries; references
			// with no target are left out, so the list can be shorter than the three lists
			// combined.
			foreach (var reference in Statecharts)
			{
				DomObject child = reference.InternalReference;
				if (child != null)
				{
					list.Add(child);
				}
			}

			foreach (var reference in Scripts)
			{
				DomObject child = reference.InternalReference;
				if (child != null)
				{
					list.Add(child);
				}
			}

			foreach (var reference in EventDictionaries)
			{
				DomObject child = reference.InternalReference;
				if (child != null)
				{
					list.Add(child);
				}
			}

			return list;
		}
	}
}

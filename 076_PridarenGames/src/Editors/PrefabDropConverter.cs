/*
 * Turns a drag-and-drop of prefab paths into new prefab instance objects, for the design view and
 * game lister editors only. Convert reads an array of DOM paths from the drag data. For each path
 * it wraps the last object as a prefab and builds an instance that references it.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Pridaren.Collections;
using Pridaren.Dom;
using Pridaren.Dom.Editors;
using Pridaren.Editors.Plugins;
using Pridaren.Games.Editors.Internal;

namespace Pridaren.Games.Editors
{
	public class PrefabDropConverter : PluginBase, IDropConverterPlugin
	{
		#region IDropConverterPlugin Members

		public ICollection<DomObject> Convert(IDataObject dataObject, DomEditor editor)
		{
			// Any other editor gets null.
			if (!(editor is DesignView) && !(editor is GameLister))
				return null;

			Path<DomObject>[] paths = dataObject.GetData(typeof(Path<DomObject>[])) as Path<DomObject>[];
			if (paths == null)
				return null;

			List<DomObject> result = new List<DomObject>(paths.Length);
			foreach (Path<DomObject> path in paths)
			{
				IPrefab prefab = path.Last.CreateInterface<IPrefab>();
				// A single non-prefab path rejects the whole drop, discarding instances already
				// built.
				if (prefab == null)
					return null;

				PrefabInstance instance = CreatePrefabInstance(prefab);
				result.Add(instance.InternalObject);
			}
			return result;
		}

		private PrefabInstance CreatePrefabInstance(IPrefab prefab)
		{
			DomObject prefabObject = new DomObject(PrefabInstance.Type);
			PrefabInstance instance = prefabObject.CreateInterface<PrefabInstance>();

			// Each constructible interface registered for the new object runs Construct before the
			// name and prefab reference are set.
			IEnumerable<IConstructible> result =
				DomInterfaceRegistry.CreateInterfaces<IConstructible>(instance.InternalObject);
			foreach (IConstructible constructible in result)
			{
				constructible.Construct();
			}

			instance.Name = prefab.Name;
			instance.PrefabReference = prefab;

			return instance;
		}

		#endregion
	}
}

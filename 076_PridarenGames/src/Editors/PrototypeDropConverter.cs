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
	/// <summary>
	/// Turns drag data built by CreateDrop into the last object of each dragged path.
	/// </summary>
	public class PrototypeDropConverter : PluginBase, IDropConverterPlugin
	{
		private class PrototypeDrop
		{
			public ICollection<Path<DomObject>> Paths;
			
			public PrototypeDrop( ICollection<Path<DomObject>> paths)
			{
				Paths = paths;
			}
		}
				
		/// <summary>
		/// Returns null when the data holds no PrototypeDrop; otherwise returns one object per
		/// path, in path order.
		/// </summary>
		public ICollection<DomObject> Convert(IDataObject dataObject, DomEditor editor)
		{
			PrototypeDrop prototypeDrop = dataObject.GetData(typeof(PrototypeDrop)) as PrototypeDrop;

			if (prototypeDrop != null)
			{
				List<DomObject> txObjs = new List<DomObject>(prototypeDrop.Paths.Count);

				foreach (Path<DomObject> path in prototypeDrop.Paths)
				{
					DomObject proto = path.Last;

					// Clone the object if the target editor is not the prototype lister
					// This will retain the original and allow the original prototype to be used again
					if (!(editor is PrototypeLister))
					{
						proto = proto.Clone();
					}

					txObjs.Add(proto);
				}

				return txObjs;
			}
			else
			{
				return null;
			}
		}

		/// <summary>
		/// PrototypeDrop is private, so Convert only recognises payloads created here.
		/// </summary>
		public static object CreateDrop(ICollection<Path<DomObject>> paths)
		{
			return new PrototypeDrop( paths );
		}
	}
}

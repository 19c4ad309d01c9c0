/*
 * Presents a vertex-data DOM object as read-only values: stride and count come from attributes,
 * and the samples are the object's value cast to a float array.
 */
using System;
using Pridaren.Dom;
using Pridaren.Dom.Editors;

namespace Pridaren.Ndb
{
	public class VertexData:DomObjectInterface, INameable
	{
		[DomComplexType("vertexDataType", "itscene1")]
		public new static DomComplexType Type;
		protected override bool CanAttach(DomObject domObject)
		{
			return Type.IsAssignableFrom(domObject.Type);
		}
		public int Stride
		{
			get
			{
				return (int)InternalObject.GetAttribute("stride");
			}
		}

		public int Count
		{
			get
			{
				return (int)InternalObject.GetAttribute("count");
			}
		}

		public float[] Data
		{
			get
			{
				// The explicit cast throws if the stored value is anything other than a float
				// array or null.
				return (float[])InternalObject.Value;
			}
		}


		public string Name
		{
			get
			{
				return (string)InternalObject.GetAttribute("name");
			}
			set
			{
			}
		}
	}
}

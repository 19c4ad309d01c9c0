/*
 * DOM interface for the object schema's string data type: GetData returns the wrapped DOM object's
 * value whatever the parent is, and PrepareData returns data unchanged.
 */
using System;
using Home.Object;
using Pridaren.Dom;

namespace Home.Object.Dom.Types
{
    public class ComponentDataTypeString : DomObjectInterface, IComponentDataType
    {
        [Pridaren.Dom.DomComplexType("string", "http://home.scedev.net/schema/object")]
        public static Pridaren.Dom.DomComplexType Type;
        

        public object GetData(IParentable parent)
        {
            return InternalObject.Value;
        }

        public object PrepareData(object data)	{ return data; }
	}
}

/*
 * DOM interface for the object schema's int data type: GetData returns the wrapped DOM object's
 * value whatever the parent is, and PrepareData returns data unchanged.
 */
using System;
using Home.Object;
using Pridaren.Dom;

namespace Home.Object.Dom.Types
{
    public class ComponentDataTypeInt : DomObjectInterface, IComponentDataType
    {
        [Pridaren.Dom.DomComplexType("int", "http://home.scedev.net/schema/object")]
        public static Pridaren.Dom.DomComplexType Type;
        

        public object GetData(IParentable parent)
        {
            return InternalObject.Value;
        }

        public object PrepareData(object data)	{ return data; }
	}
}

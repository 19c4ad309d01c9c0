using Home.Object.Dom.Types;
using Pridaren.Dom;

namespace Home.Object
{
    internal partial class ObjectDef
    {
        /// <summary>
        /// Gives a held component the node of a member its type now defines, then (as
        /// AddComponent does for a new component) its bag, list or schema default.
        /// </summary>
        internal void AddMissingMember(ObjectComponent com, DomMetaElement member)
        {
            DomObject comp = m_objectCollection.RootDomObject.GetChild(com.Type);
            DomObject domchild = comp.CreateChild(member);
            comp.AddChild(member, domchild);
            domchild.SetAttribute("type", Utils.GetBaseTypeName(domchild.MetaElement.Type));
            if (member.Type.BaseType == ComponentDataTypeBag.Type)
                AddObjectBag(member.Name, com);
            else if (member.Type.BaseType == ComponentDataTypeList.Type)
                AddObjectList(member.Name, com);
            else if (member.DefaultValue != null)
                com.SetValue(member.Name, member.DefaultValue);
        }
    }
}

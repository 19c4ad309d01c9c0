using Home.Object;
using Home.Scripting.Attributes;

namespace HdkApi.Data.Object
{
    /// <summary>
    /// An object as the scripts see it: the editors hand one to script events for the object they
    /// open, save or package.
    /// </summary>
    [HdkAccess(HdkAccessType.Public)]
    [HdkClassDoc("HomeObject", "An object of the object editor")]
    public class HomeObject
    {
        private readonly IObjectDef m_objectDef;

        public HomeObject(IObjectDef objectDef)
        {
            m_objectDef = objectDef;
        }
    }
}

using Home.Scripting.Attributes;

namespace HdkApi.Data.Object
{
    /// <summary>
    /// The scripts' way to the objects. Nothing calls a member yet: its members wait for the object
    /// model (Home.Object).
    /// </summary>
    [HdkAccess(HdkAccessType.Public)]
    [HdkClassDoc("ObjectManager", "Access to the objects")]
    public static class ObjectManager
    {
    }
}

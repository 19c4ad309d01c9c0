using Home.Scripting.Attributes;

namespace HdkApi.Data.Object
{
    /// <summary>An object's identifier as the scripts pass it to the editors.</summary>
    [HdkAccess(HdkAccessType.Public)]
    [HdkClassDoc("Uuid", "The identifier of an object")]
    public class Uuid
    {
        public Uuid(Home.Object.Uuid internalUuid)
        {
            InternalUuid = internalUuid;
        }

        public Home.Object.Uuid InternalUuid { get; private set; }
    }
}

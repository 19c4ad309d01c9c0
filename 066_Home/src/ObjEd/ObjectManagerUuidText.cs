namespace Home.Object
{
    /// <summary>
    /// GetObject for a uuid held as text (as project nodes hold it).
    /// </summary>
    public static class ObjectManagerUuidText
    {
        public static IObjectDef GetObject(this ObjectManager manager, string uuid)
        {
            return manager.GetObject(new Uuid(uuid));
        }
    }
}

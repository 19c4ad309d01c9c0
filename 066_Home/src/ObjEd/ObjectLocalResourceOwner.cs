namespace Home.Object
{
    public partial class ObjectLocalResource
    {
        /// <summary>
        /// A local resource made for an object (or for none: null). The object takes it, and
        /// listens to it, when it is added with AddLocalResource.
        /// </summary>
        public ObjectLocalResource(string name, string type, string file, bool deferredLoading, IObjectDef owner)
            : this(name, type, file, deferredLoading)
        {
        }
    }
}

using Home.Object.Search;

namespace Home.Object
{
    public partial class ObjectManager
    {
        private static Finder ms_objectService;

        /// <summary>
        /// The Finder over the object database, opened on first use.
        /// </summary>
        public static Finder ObjectService
        {
            get
            {
                if (ms_objectService == null)
                {
                    ms_objectService = Finder.Create(false);
                }
                return ms_objectService;
            }
        }
    }
}

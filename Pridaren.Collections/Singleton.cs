namespace Pridaren.Collections
{
    /// <summary>One shared instance of T per process, made on first use.</summary>
    public static class Singleton<T> where T : class, new()
    {
        public static T Instance
        {
            get
            {
                if (s_instance == null)
                    s_instance = new T();
                return s_instance;
            }
        }

        private static T s_instance;
    }
}

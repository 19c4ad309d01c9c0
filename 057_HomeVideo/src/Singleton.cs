/*
 * Gives each type T one shared instance, built on the first read of Instance by the nested class's
 * static constructor, which the runtime runs once.
 */
namespace Home.Video
{
    /// <summary>
    /// A simple singleton implementation.
    /// Usage:
    /// class A
    /// {
    ///     public static A Instance
    ///     {
    ///         get { return Singleton<A>.Instance; }
    ///     }
    /// }
    /// </summary>
    public static class Singleton<T> where T : new()
    {
        public static T Instance
        {
            get
            {
                return SingletonInternal.ms_instance;
            }
        }

        private class SingletonInternal
        {
            static SingletonInternal()
            {
                // A value type's default is never null, so a value type gets its zero value
                // instead of new T().
                if (default(T) != null)
                {
                    T temp = default(T);
                    ms_instance = temp;
                }
                else
                {
                    ms_instance = new T();
                }
            }

            internal static readonly T ms_instance;
        }
    }
}

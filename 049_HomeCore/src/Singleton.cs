/*
 * Exposes one shared T per type argument through a nested class's static readonly field.
 */
namespace Home.Core
{
    public static class Singleton<T> where T : new()
    {
        public static T Instance
        {
            get
            {
                return SingletonInternal.ms_instance;
            }
        }

        class SingletonInternal
        {
            /// <summary>
            /// Reference types get new T(); value types keep default(T).
            /// </summary>
            internal static readonly T ms_instance = default(T) == null ? new T() : default(T);
        }
    }
}

/*
 * Hands out one shared instance per type T, built by its parameterless constructor on first use.
 */
namespace Home.Core.Tasks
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

		/// <summary>
		/// Reading ms_instance triggers this nested class's static constructor, so T is created
		/// only then, once.
		/// </summary>
		private class SingletonInternal
		{
			internal readonly static T ms_instance;

			static SingletonInternal()
			{
				ms_instance = new T();
			}
		}
    }
}

using System;

namespace Home.Core
{
    public static class Platform
    {
        /// <summary>
        /// The folder the running program and its native files are in.
        /// </summary>
        public static string GetNativeBinFolder()
        {
            return AppDomain.CurrentDomain.BaseDirectory;
        }
    }
}

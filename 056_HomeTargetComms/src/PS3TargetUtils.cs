namespace Home.TargetComms
{
    /// <summary>
    /// Shared helpers for talking to the target manager.
    /// </summary>
    internal static class PS3TargetUtils
    {
        /// <summary>
        /// Sent as the client name on every connect, from both the synchronous and background
        /// paths.
        /// </summary>
        private static readonly string m_App = "Home.TargetComms";

        /// <summary>
        /// Name of the application reported to the target manager when connecting.
        /// </summary>
        internal static string AppName
        {
            get
            {
                return m_App;
            }
        }

        /// <summary>
        /// Throws a <see cref="PS3TargetException"/> if the result indicates a failure.
        /// </summary>
        internal static void ThrowOnError(SNRESULT result)
        {
            // Only failures throw; success codes that carry extra information are ignored.
            if (PS3TMAPI.FAILED(result))
            {
                throw new PS3TargetException(result);
            }
        }
    }
}

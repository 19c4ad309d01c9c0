namespace Home.TargetComms
{
    /// <summary>
    /// Connection state of a target as reported by the target manager.
    /// </summary>
    public enum ConnectStatus
    {
        /// <summary>
        /// The values are cast directly from the target manager's numeric status, so they must not
        /// be renumbered.
        /// </summary>
        Connected = 0,
        Connecting = 1,
        NotConnected = 2,
        InUse = 3,
        Unavailable = 4,
    }
}

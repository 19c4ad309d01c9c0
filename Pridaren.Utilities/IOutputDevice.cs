namespace Pridaren.Utilities
{
    /// <summary>Where OutDevice sends text once a device is set (the host's output window).</summary>
    public interface IOutputDevice
    {
        void Out(MessageType type, string text);
        void Clear();
    }
}

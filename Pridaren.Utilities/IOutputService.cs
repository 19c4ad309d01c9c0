namespace Pridaren.Utilities
{
    /// <summary>The output window: where OutDevice sends text once it is set.</summary>
    public interface IOutputService
    {
        void Out(MessageType type, string text);
        void Clear();
    }
}

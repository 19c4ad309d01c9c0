namespace Pridaren.Utilities
{
    /// <summary>The kind of a message written through OutDevice.</summary>
    public enum MessageType
    {
        Out,
        Info,
        Message,
        Warning,
        Error,
        GuiError,
        Debug,
        DebuggingTTYMessage,
        kInformation,
        kWarning,
        kError,
        ERR,
        Diagnostic,
    }
}

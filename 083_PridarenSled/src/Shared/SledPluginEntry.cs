using Pridaren.Utilities;

namespace Pridaren.Sled.Shared
{
    /// <summary>
    /// A start-up message about loading a language plug-in, held until the main window shows.
    /// </summary>
    public class SledPluginEntry
    {
        public SledPluginEntry(MessageType messageType, string message, bool outLine)
        {
            MessageType = messageType;
            Message = message;
            OutLine = outLine;
        }

        public MessageType MessageType { get; private set; }
        public string Message { get; private set; }
        public bool OutLine { get; private set; }
    }
}

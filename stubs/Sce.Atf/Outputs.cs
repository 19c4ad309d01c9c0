// Stand-in for Sce.Atf.Outputs and OutputMessageType of the Authoring Tools Framework (outside code
// that no registry serves); hands each line on to its Pridaren twin, OutDevice.
using Pridaren.Utilities;

namespace Sce.Atf
{
    public enum OutputMessageType
    {
        Error,
        Warning,
        Info,
    }

    public static class Outputs
    {
        public static void WriteLine(OutputMessageType type, string message)
        {
            MessageType kind = type == OutputMessageType.Error ? MessageType.Error
                : type == OutputMessageType.Warning ? MessageType.Warning : MessageType.Info;
            OutDevice.OutLine(kind, message);
        }
    }
}

using System;

namespace Pridaren.Utilities
{
    /// <summary>
    /// The application-wide message output. Text goes to the device given to Set, or to the
    /// console (errors to standard error) while none is set.
    /// </summary>
    public static class OutDevice
    {
        public static void Set(IOutputService device)
        {
            s_device = device;
        }

        public static void Out(MessageType type, string text)
        {
            if (s_device != null)
                s_device.Out(type, text);
            else if (IsError(type))
                Console.Error.Write(text);
            else
                Console.Write(text);
        }

        public static void OutLine(MessageType type, string text)
        {
            Out(type, text + Environment.NewLine);
        }

        public static void Clear()
        {
            if (s_device != null)
                s_device.Clear();
        }

        private static bool IsError(MessageType type)
        {
            return type == MessageType.Error || type == MessageType.GuiError
                || type == MessageType.kError || type == MessageType.ERR;
        }

        private static IOutputService s_device;
    }
}

using System;

namespace Home.Plugin
{
    /// <summary>
    /// One message reported by a plug-in or a validation step.
    /// </summary>
    [Serializable]
    public class PluginMessage
    {
        public PluginMessage(string message)
        {
            Message = message;
        }

        public string Message { get; set; }

        public override string ToString()
        {
            return Message;
        }
    }
}

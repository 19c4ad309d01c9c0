using Pridaren.Editors.Commands;

namespace Pridaren.Dom.Editors
{
    /// <summary>Refuses a change to the Dom (thrown from a changing event); the command is cancelled</summary>
    public class InvalidTransactionException : InvalidCommandException
    {
        public InvalidTransactionException(string message)
            : base(message)
        {
        }
    }
}

using System;

namespace Pridaren.Editors.Commands
{
    /// <summary>
    /// Thrown from inside a logical command to reject it; the recorder undoes what the command
    /// did and reports the exception through its InvalidCommand event.
    /// </summary>
    public partial class InvalidCommandException : Exception
    {
        public InvalidCommandException(string message) : base(message) { }

        public InvalidCommandException(string message, Exception inner) : base(message, inner) { }
    }
}

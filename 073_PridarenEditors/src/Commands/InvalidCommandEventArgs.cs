/*
 * Carries the InvalidCommandException that rejected a logical command to event handlers; Message
 * reads straight through to that exception, so it needs a non-null one.
 */
using System;

namespace Pridaren.Editors.Commands
{
    /// <summary>The rejection of a logical command.</summary>
    public class InvalidCommandEventArgs : EventArgs
    {
        public InvalidCommandEventArgs(InvalidCommandException exception)
        {
            Exception = exception;
        }

        public InvalidCommandException Exception { get; private set; }

        public string Message { get { return Exception.Message; } }
    }
}

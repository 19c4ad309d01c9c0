namespace Pridaren.Editors.Commands
{
    /// <summary>
    /// A command that can be merged with the command that follows it.
    /// </summary>
    public interface ICombinableCommand
    {
        /// <summary>
        /// Called with the command that follows this one. Combine should be called only when this
        /// returns true.
        /// </summary>
        bool CanCombine(Command nextCommand);
        Command Combine(Command nextCommand);
    }
}

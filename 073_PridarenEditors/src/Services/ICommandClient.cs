namespace Pridaren.Editors.Services
{
    /// <summary>Runs the commands it registered; asked before each menu is shown.</summary>
    public interface ICommandClient
    {
        bool CanDoCommand(object commandTag);
        void DoCommand(object commandTag);
        void UpdateCommand(object commandTag, CommandState state);
    }
}

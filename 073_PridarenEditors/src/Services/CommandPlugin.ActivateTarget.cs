namespace Pridaren.Editors.Services
{
    public abstract partial class CommandPlugin
    {
        /// <summary>Called with the command context that became active; a plug-in that follows it overrides this.</summary>
        public virtual void ActivateTarget(CommandContext target)
        {
        }
    }
}

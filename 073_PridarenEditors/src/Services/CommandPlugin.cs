/*
 * Base for plug-ins that are their own command client. Init looks up the command service, and the
 * default client methods offer nothing until they are overridden.
 */
using Pridaren.Editors.Plugins;

namespace Pridaren.Editors.Services
{
    /// <summary>A plug-in that registers commands and runs them as their client.</summary>
    public abstract partial class CommandPlugin : PluginBase, ICommandClient
    {
        public ICommandService CommandService { get; private set; }

        protected override bool Init(PluginDictionary plugins)
        {
            CommandService = plugins.TryGetPlugin<ICommandService>();
            // Init fails when base initialization fails or when no command service is found.
            return base.Init(plugins) && CommandService != null;
        }

        public virtual bool CanDoCommand(object commandTag) { return false; }

        public virtual void DoCommand(object commandTag) { }

        public virtual void UpdateCommand(object commandTag, CommandState state) { }
    }
}

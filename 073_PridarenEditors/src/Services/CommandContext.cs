using System.Collections.Generic;
using System.Windows.Forms;

namespace Pridaren.Editors.Services
{
    /// <summary>
    /// An editor whose controls, when focused, make it the active context: every ICommandPlugin
    /// is then pointed at it, and its context menus gather their commands from them.
    /// </summary>
    public abstract partial class CommandContext : CommandPlugin
    {
        /// <summary>Tags with a fixed meaning in a context menu.</summary>
        public enum PopupControlTags
        {
            PopupSeparator,
        }

        public static CommandContext ActiveContext { get; private set; }

        public virtual void Activate(Control control)
        {
            ActiveContext = this;
            CommandService.SetActiveClient(this);
            foreach (ICommandPlugin plugin in Plugins.GetPlugins<ICommandPlugin>())
                plugin.ActivateTarget(this);
        }

        /// <summary>The commands every ICommandPlugin offers for the clicked item here.</summary>
        protected IEnumerable<object> GetPopupCommandTags(object clicked)
        {
            var tags = new List<object>();
            foreach (ICommandPlugin plugin in Plugins.GetPlugins<ICommandPlugin>())
                tags.AddRange(plugin.GetPopupCommandTags(this, clicked));
            return tags;
        }
    }
}

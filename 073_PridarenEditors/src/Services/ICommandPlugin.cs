using System.Collections.Generic;

namespace Pridaren.Editors.Services
{
    /// <summary>A plug-in that works on whichever command context is active.</summary>
    public interface ICommandPlugin
    {
        void ActivateTarget(CommandContext target);

        /// <summary>The commands it offers in the target's context menu for the clicked item.</summary>
        IEnumerable<object> GetPopupCommandTags(object target, object clicked);
    }
}

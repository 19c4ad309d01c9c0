/*
 * Hands out a new tree control bound to a model of the requested item type on each call.
 */
using Pridaren.Editors.Host.Internal;
using Pridaren.Editors.Models;
using Pridaren.Editors.Plugins;
using Pridaren.Editors.Services;

namespace Pridaren.Editors.Host
{
    /// <summary>Makes the framework's bound controls.</summary>
    public class ControlService : PluginBase, IControlService
    {
        public ITreeControl<T> GetTreeControl<T>()
        {
            return new TreeModelControl<T>();
        }
    }
}

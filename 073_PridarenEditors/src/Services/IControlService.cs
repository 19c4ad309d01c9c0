using Pridaren.Editors.Models;

namespace Pridaren.Editors.Services
{
    /// <summary>Makes the framework's bound controls.</summary>
    public interface IControlService
    {
        /// <summary>A new tree control, ready to Bind to an ITreeAdaptor.</summary>
        ITreeControl<T> GetTreeControl<T>();
    }
}

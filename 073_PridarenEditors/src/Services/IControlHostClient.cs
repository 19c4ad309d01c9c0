using System.Windows.Forms;

namespace Pridaren.Editors.Services
{
    /// <summary>Told when a control it registered gains or loses focus, or is closed.</summary>
    public interface IControlHostClient
    {
        void Activate(Control control);
        void Deactivate(Control control);

        /// <summary>False keeps the control open.</summary>
        bool Close(Control control);
    }
}

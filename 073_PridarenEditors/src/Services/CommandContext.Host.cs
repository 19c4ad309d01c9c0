using System.Windows.Forms;

namespace Pridaren.Editors.Services
{
    public abstract partial class CommandContext : IControlHostClient
    {
        /// <summary>Called when a control of this context stops being the active one</summary>
        public virtual void Deactivate(Control control)
        {
        }

        /// <summary>Called when a control of this context is about to close; false keeps it open</summary>
        public virtual bool Close(Control control)
        {
            return true;
        }
    }
}

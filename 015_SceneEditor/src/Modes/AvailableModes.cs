using System.Windows.Forms;
using Pridaren.Graphics;
using Pridaren.Dom;
using Pridaren.Dom.Rendering;

namespace SceneEditor.Modes
{
    /// <summary>
    /// Represents the available modes the scene editor can be in when editing a scene.
    /// </summary>
    public enum AvailableModes
    {
        /// <summary>
        /// Design is the first member and so is the default value of an unset AvailableModes.
        /// </summary>
        Design,
        /// <summary>
        /// Adding or reordering members changes the numeric values of later members.
        /// </summary>
        Audio
    }
}

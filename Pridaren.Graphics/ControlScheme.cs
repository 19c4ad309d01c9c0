using System.Windows.Forms;

namespace Pridaren.Graphics
{
    /// <summary>What a mouse drag does to the camera.</summary>
    public enum CameraDrag
    {
        None,
        Orbit,
        Pan,
        Dolly
    }

    /// <summary>The mouse and key bindings of a 3D view's camera.</summary>
    public abstract class ControlScheme
    {
        /// <summary>What dragging with these buttons and keys does to the camera.</summary>
        public abstract CameraDrag GetCameraDrag(Keys modifiers, MouseButtons buttons);

        /// <summary>The keys that, held while picking, toggle, add to or remove from the selection.</summary>
        public virtual Keys ToggleSelection { get { return Keys.Shift; } }
        public virtual Keys AddSelection { get { return Keys.Control | Keys.Shift; } }
        public virtual Keys RemoveSelection { get { return Keys.Control; } }

        /// <summary>Whether the mouse event (with these keys) moves the camera rather than picking or manipulating.</summary>
        public bool IsControllingCamera(Keys modifiers, MouseEventArgs e)
        {
            return GetCameraDrag(modifiers, e.Button) != CameraDrag.None;
        }
    }

    /// <summary>Alt with the left, middle or right button orbits, pans or dollies.</summary>
    public class MayaControlScheme : ControlScheme
    {
        public override CameraDrag GetCameraDrag(Keys modifiers, MouseButtons buttons)
        {
            if ((modifiers & Keys.Alt) == 0)
                return CameraDrag.None;
            switch (buttons)
            {
                case MouseButtons.Left: return CameraDrag.Orbit;
                case MouseButtons.Middle: return CameraDrag.Pan;
                case MouseButtons.Right: return CameraDrag.Dolly;
            }
            return CameraDrag.None;
        }
    }

    /// <summary>For a two-button pad: Alt+left orbits, Alt+Ctrl+left pans, Alt+Shift+left dollies.</summary>
    public class MayaLaptopControlScheme : ControlScheme
    {
        public override CameraDrag GetCameraDrag(Keys modifiers, MouseButtons buttons)
        {
            if ((modifiers & Keys.Alt) == 0 || buttons != MouseButtons.Left)
                return CameraDrag.None;
            if ((modifiers & Keys.Control) != 0)
                return CameraDrag.Pan;
            if ((modifiers & Keys.Shift) != 0)
                return CameraDrag.Dolly;
            return CameraDrag.Orbit;
        }
    }

    /// <summary>The middle button pans; with Alt it orbits, with Alt+Ctrl it dollies.</summary>
    public class MaxControlScheme : ControlScheme
    {
        public override CameraDrag GetCameraDrag(Keys modifiers, MouseButtons buttons)
        {
            if (buttons != MouseButtons.Middle)
                return CameraDrag.None;
            if ((modifiers & Keys.Alt) == 0)
                return CameraDrag.Pan;
            return (modifiers & Keys.Control) != 0 ? CameraDrag.Dolly : CameraDrag.Orbit;
        }
    }
}

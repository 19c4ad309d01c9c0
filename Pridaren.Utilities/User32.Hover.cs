using System;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Pridaren.Utilities
{
    public static partial class User32
    {
        public const uint TME_HOVER = 0x1;
        public const uint HOVER_DEFAULT = 0xFFFFFFFF;

        /// <summary>What TrackMouseEvent is asked to watch for: hover over one window.</summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct TRACKMOUSEEVENT
        {
            public int cbSize;
            public uint dwFlags;
            public IntPtr hwndTrack;
            public uint dwHoverTime;

            public TRACKMOUSEEVENT(IntPtr hWnd)
            {
                cbSize = Marshal.SizeOf(typeof(TRACKMOUSEEVENT));
                dwFlags = TME_HOVER;
                hwndTrack = hWnd;
                dwHoverTime = HOVER_DEFAULT;
            }
        }

        /// <summary>Arms the window's hover event again (its MouseHover fires once per rest of the mouse); false if the handle is no control.</summary>
        public static bool TrackMouseEvent(ref TRACKMOUSEEVENT tme)
        {
            Control control = Control.FromHandle(tme.hwndTrack);
            MethodInfo reset = typeof(Control).GetMethod("ResetMouseEventArgs", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
            if (control == null || reset == null)
                return false;
            reset.Invoke(control, null);
            return true;
        }
    }
}

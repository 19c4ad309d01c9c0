using System.Drawing;
using System.Runtime.InteropServices;

namespace Pridaren.Utilities
{
    /// <summary>Window message structures used by controls that handle raw messages.</summary>
    public static partial class User32
    {
        /// <summary>The size limits a window is asked for with WM_GETMINMAXINFO.</summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct MINMAXINFO
        {
            public Point ptReserved;
            public Point ptMaxSize;
            public Point ptMaxPosition;
            public Point ptMinTrackSize;
            public Point ptMaxTrackSize;
        }
    }
}

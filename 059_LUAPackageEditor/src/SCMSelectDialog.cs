/*
 * Declares a delegate type with the standard sender-plus-EventArgs handler signature.
 */
using System;
using System.Windows.Forms;

namespace LUAPackageEditor {
    /// <summary>
    /// Any method taking (object, EventArgs) and returning void matches.
    /// </summary>
    public delegate void SCMSelectDelegate(object sender, EventArgs e);
}

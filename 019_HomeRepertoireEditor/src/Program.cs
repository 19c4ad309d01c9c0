using System;
using System.Windows.Forms;

namespace Home.RepertoireEditor
{
  internal static class Program
  {
    /// <summary>
    /// The main entry point for the application.
    /// </summary>
    [STAThread]
    private static void Main()
    {
      // Must run before any control is created.
      Application.EnableVisualStyles();
      Application.Run(new RepertoireEditorForm());
    }
  }
}

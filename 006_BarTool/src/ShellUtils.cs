using System.ComponentModel;
using System.Diagnostics;
using System.Windows.Forms;

namespace BarTool
{
	/// <summary>Opens extracted entries in outside programs.</summary>
	public static class ShellUtils
	{
		/// <summary>Opens the file with the program the system registers for its type; false when there is none.</summary>
		public static bool OpenWithRegisteredViewer(string fileName)
		{
			try
			{
				Process.Start(new ProcessStartInfo(fileName) { UseShellExecute = true });
				return true;
			}
			catch (Win32Exception)
			{
				return false;
			}
		}

		/// <summary>Lets the user pick a program and opens the file with it.</summary>
		public static void OpenWith(string fileName)
		{
			var fd = new OpenFileDialog();
			fd.Title = "Open " + System.IO.Path.GetFileName(fileName) + " with";
			if (fd.ShowDialog() == DialogResult.OK)
			{
				Process.Start(fd.FileName, "\"" + fileName + "\"");
			}
		}
	}
}

using System.Diagnostics;

namespace Home.Editors.Interfaces
{
    /// <summary>
    /// Starts programs and documents for a view (Process.Start in a host).
    /// </summary>
    public interface IProcess
    {
        Process Start(string fileName);
        Process Start(string fileName, string arguments);
        Process Start(ProcessStartInfo startInfo);
    }
}

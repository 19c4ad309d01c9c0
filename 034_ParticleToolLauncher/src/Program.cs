/*
 * Configures and launches an external effect tool. Main first writes the tool's settings under the
 * current user's registry, pointing its resource path at the project's Build folder. It then
 * starts effecttool.exe from the tools root. Any exception thrown by either step is caught, and
 * only its message is printed to the console. A missing exe is reported in a message box.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Windows.Forms;

namespace ParticleToolLauncher
{
    class Program
    {
        /// <summary>
        /// Swaps characters pairwise from both ends toward the middle, so "abcd" becomes "dcba"; an
        /// odd-length string keeps its centre character in place.
        /// </summary>
        public static string reverse(string param)
        {
            StringBuilder strBldr = new StringBuilder(param);
            for (int i = 0, j = strBldr.Length - 1; i < j; i++, j--)
            {
                char temp = strBldr[i];
                strBldr[i] = strBldr[j];
                strBldr[j] = temp;
            }
            return strBldr.ToString();
        }

        static void Main(string[] args)
        {
            Home.Core.FileUtils.Primer.Initialise();

            string projectRoot = Home.Core.PathUtils.GetProjectRoot();
            
            try
            {
                // The registry values are written before the launch, so they already exist when
                // the tool process starts.
                SetParticleToolDirectories(projectRoot);
                RunParticleTool(Home.Core.PathUtils.GetToolsRoot() + "/External/ZALLENIX/ZALLENIXTools/ZALLENIXParticleTool/", args);
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
            }
        }

        private static void SetParticleToolDirectories(string projectRoot)
        {
            const string RegistryPath = @"Software\SOLROLIATools\ZALLENIXEffectTool\";

            // The key is opened writable because SetValue needs write access; OpenSubKey returns
            // null when the key is absent.
            Microsoft.Win32.RegistryKey regKey = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(RegistryPath, true);

            if ( regKey == null )
            {
                // The key does not exist so we need to add it
                regKey = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(RegistryPath);
            }

            regKey.SetValue("ResourcePath", Home.Core.FileUtils.CopyUtils.CombinePaths(projectRoot, "Build"));
            regKey.SetValue("ResourceMode", Convert.ToInt32(1));
            regKey.SetValue("RegVersion", Convert.ToInt32(0));
        }

        private static void RunParticleTool(string toolPath, string[] args)
        {
            Console.WriteLine(args);
            string exepath = Home.Core.FileUtils.CopyUtils.CombinePaths(toolPath, "effecttool.exe");
            if (File.Exists(exepath))
            {
                Process exitproq = new Process();
                ProcessStartInfo startInfo;

                // Only a single argument is forwarded; any other argument count starts the tool
                // with no arguments.
                if ( args.Length == 1 )
                {
                    // Inner quotes are removed before wrapping, so my "file" becomes "my file" and
                    // stays a single argument.
                    startInfo = new ProcessStartInfo(exepath, "\"" + (args[0] ?? string.Empty).Replace("\"", string.Empty) + "\"");
                }
                else
                {
                    startInfo = new ProcessStartInfo(exepath);
                }

                // The tool runs from its own folder, so relative paths resolve there.
                startInfo.WorkingDirectory = toolPath;
                startInfo.CreateNoWindow = true;
                startInfo.UseShellExecute = true;

                Process.Start(startInfo);
            }
            else
            {
                MessageBox.Show("Unable to find exe: " + exepath, "Launcher Error");
            }
        }
    }
}

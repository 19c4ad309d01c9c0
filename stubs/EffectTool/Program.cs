// Stand-in for the particle effect editor (effecttool.exe), an outside program that the particle
// tool launcher (034) starts from <tools root>/External/ZALLENIX/ZALLENIXTools/ZALLENIXParticleTool/.
// It is not the editor: it shows that it was launched, with which file and with which resource
// folder the launcher wrote to the registry, on the console and in effecttool.log in its folder.
using System;
using System.IO;
using Microsoft.Win32;

namespace EffectTool
{
    static class Program
    {
        static int Main(string[] args)
        {
            string resourcePath = null;
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(@"Software\SOLROLIATools\ZALLENIXEffectTool\"))
            {
                if (key != null)
                    resourcePath = key.GetValue("ResourcePath") as string;
            }

            string line = string.Format("effect tool stand-in: file={0} resources={1}",
                args.Length > 0 ? args[0] : "(none)", resourcePath ?? "(not set)");
            Console.WriteLine(line);
            string log = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "effecttool.log");
            File.AppendAllText(log, line + Environment.NewLine);
            return 0;
        }
    }
}

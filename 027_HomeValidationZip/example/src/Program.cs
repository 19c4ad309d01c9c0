// A plain stand-in for the validation server, the host that loads the package validator (no part holds it): it starts
// the validator's process (this program with -host), which publishes RemotableZipValidator over .NET remoting (IPC),
// then, as the server does, hands the uploaded package, its scene type and the validator's folder to the validator
// through the remoting proxy, runs the validations and prints every message. Exit code 1 when any error or fatal is
// found.
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Ipc;
using System.Threading;
using CdsHdkInterface;
using Home.Plugin;
using Home.Validation.Zip;

namespace ValidationServerExample
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length == 0)
            {
                Console.WriteLine("usage: ValidationServerExample <package.zip> [scene type]");
                return 2;
            }
            if (args[0] == "-host")
            {
                ChannelServices.RegisterChannel(new IpcServerChannel(args[1]), false);
                RemotingConfiguration.RegisterWellKnownServiceType(typeof(RemotableZipValidator), "validator", WellKnownObjectMode.Singleton);
                Console.WriteLine("ready");
                Console.ReadLine();     // the server closes the input when it is done
                return 0;
            }

            string exe = Assembly.GetExecutingAssembly().Location;
            string channel = "zipvalidation-" + Process.GetCurrentProcess().Id;
            bool mono = Type.GetType("Mono.Runtime") != null;
            ProcessStartInfo start = new ProcessStartInfo(mono ? "mono" : exe, (mono ? "\"" + exe + "\" " : "") + "-host " + channel);
            start.UseShellExecute = false;
            start.RedirectStandardInput = true;
            start.RedirectStandardOutput = true;
            using (Process host = Process.Start(start))
            {
                host.StandardOutput.ReadLine();   // "ready"
                ChannelServices.RegisterChannel(new IpcClientChannel(), false);
                ICdsHdkInterface validator = (ICdsHdkInterface)Activator.GetObject(typeof(RemotableZipValidator), "ipc://" + channel + "/validator");
                validator.ZipFile = Path.GetFullPath(args[0]);
                validator.SceneType = args.Length > 1 ? args[1] : "";
                validator.DevFolder = Path.GetDirectoryName(exe);
                PluginResultsSet set = validator.RunValidations();
                host.StandardInput.Close();
                host.WaitForExit();

                int failures = 0;
                foreach (PluginResult result in set.Results)
                {
                    foreach (PluginMessage m in result.Fatals) Console.WriteLine("Fatal: " + m);
                    foreach (PluginMessage m in result.Errors) Console.WriteLine("Error: " + m);
                    foreach (PluginMessage m in result.Warnings) Console.WriteLine("Warning: " + m);
                    foreach (PluginMessage m in result.Messages) Console.WriteLine("Message: " + m);
                    failures += result.Fatals.Count + result.Errors.Count;
                }
                Console.WriteLine(failures == 0 ? "Package passed" : "Package failed: " + failures + " problem(s)");
                return failures == 0 ? 0 : 1;
            }
        }
    }
}

// Plain stand-in for the modelling program (the DCC) that the tools talk to through DccComms:
// it publishes itself under an id, answers the calls the tools make from its own small scene
// (a joint hierarchy and the materials' xml given on the command line), records every call, and
// can start a tool as a child process (-run) or open a tool's form inside itself (-show), as the DCC does.
//
//   DccHost -id=<id> [-log=<file>] [-joints=root,root/spine,root/spine/arm] [-materials=<xml file>]
//           [-show=<assembly>;<form type>;<arg>;...] [-run <program> <args>...]
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using DccComms;

namespace DccHost
{
    public class Host : IDccComms
    {
        private readonly string _log;
        private readonly List<string> _joints;
        private readonly string _materials;

        public Host(string log, IEnumerable<string> joints, string materials)
        {
            _log = log;
            _joints = joints.ToList();
            _materials = materials;
        }

        public object Call(string func, object[] args)
        {
            Record("Call", func, args);
            switch (func)
            {
                case "HomeGetHostWindow": return 0;
                case "HomeGetWindowHandle": return IntPtr.Zero;
                case "HIPC_GetJoints": return string.Join(",", _joints.Select(j => j.Split('/').Last()));
                case "HIPC_GetObjectFullPath":
                    string path = _joints.FirstOrDefault(j => j.Split('/').Last() == (string)args[0]);
                    return path == null ? "" : "|" + path.Replace('/', '|');
                case "HIPC_GetMaterials": return _materials;
                default: return null;
            }
        }

        public void CallAsync(string func, object[] args) { Record("CallAsync", func, args); }

        private void Record(string kind, string func, object[] args)
        {
            string line = kind + " " + func + "(" + string.Join(", ", (args ?? new object[0]).Select(Show)) + ")";
            Console.WriteLine(line);
            if (_log != null)
                lock (this) File.AppendAllText(_log, line + Environment.NewLine);
        }

        private static string Show(object arg)
        {
            if (arg is Array)
                return "[" + string.Join(", ", ((Array)arg).Cast<object>().Select(Show)) + "]";
            return arg == null ? "null" : arg.ToString();
        }

        [STAThread]
        public static int Main(string[] args)
        {
            string id = "HomeIpc", log = null, show = null, materials = null;
            string[] joints = new string[0];
            int i = 0;
            for (; i < args.Length && args[i] != "-run"; i++)
            {
                string a = args[i];
                if (a.StartsWith("-id=")) id = a.Substring(4);
                else if (a.StartsWith("-log=")) log = a.Substring(5);
                else if (a.StartsWith("-joints=")) joints = a.Substring(8).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                else if (a.StartsWith("-show=")) show = a.Substring(6);
                else if (a.StartsWith("-materials=")) materials = File.ReadAllText(a.Substring(11));
            }
            DccCommsServer server = DccCommsServer.Publish(id, new Host(log, joints, materials));
            Console.WriteLine("DccHost listening as " + id);
            int exitCode = 0;
            if (i < args.Length - 1)
            {
                ProcessStartInfo start = new ProcessStartInfo(args[i + 1],
                    string.Join(" ", args.Skip(i + 2).Select(s => "\"" + s + "\""))) { UseShellExecute = false };
                Process tool = Process.Start(start);
                tool.WaitForExit();
                exitCode = tool.ExitCode;
            }
            else if (show != null)
            {
                string[] parts = show.Split(';');
                Type type = Assembly.LoadFrom(parts[0]).GetType(parts[1], true);
                Application.Run((Form)Activator.CreateInstance(type, parts.Skip(2).ToArray<object>()));
            }
            else
            {
                Console.WriteLine("Enter or end of input closes the host.");
                Console.ReadLine();
            }
            server.Exit();
            return exitCode;
        }
    }
}

// Stand-in for the debug agent that a game or device links in and that the script debugger
// (083 PridarenSled) reaches over TCP. It does not run Lua: it walks the lines of the given
// scripts in a loop, as a game calls its scripts each frame, and treats each line as one step:
// "print(...)" lines go out as TTY, "name = value" and "local name = value" lines set globals
// and locals, "function name(...)" ... "end" at the line's start mark a function.
// It listens on loopback only and speaks the messages of SledTargetConnection:
//   from the IDE: {bp:file,line,condition} (toggles), {fn:file,name,line}, {connected}, {start},
//                 {step}, {stepover}, {stepout}, {stop}, {profiler}, {memorytrace},
//                 {update:...}, {filter...}, {disconnect}
//   to the IDE:   {pr:name,dir,assetdir}, {sc:file}, {rdy}, {tty:text}, {bp:line,file,s|c},
//                 {cs:c}, {cs:n,...}, {cs:l,...}, {gl:n}, {gl:a,...}, {gl:f}, {pi:n}, {pi:a,...},
//                 {mt:a,...}
// Usage: SledDebugAgent.exe [--port 11111] [--root <asset dir>] [--project <name>] [--delay ms] script.lua...
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;

namespace SledDebugAgent
{
    public class Agent
    {
        /// <summary>
        /// Unlike Lua, print sends the text between its parentheses less the outer quotes, so
        /// print(x) sends the name x rather than its value, and several arguments go out as one
        /// line.
        /// </summary>
        private static readonly Regex s_print = new Regex(@"^\s*print\s*\(\s*""?(.*?)""?\s*\)\s*$");
        private static readonly Regex s_assign = new Regex(@"^\s*(local\s+)?([A-Za-z_]\w*)\s*=\s*(.+?)\s*;?\s*$");
        private static readonly Regex s_sum = new Regex(@"^([A-Za-z_]\w*)\s*([+-])\s*([\d.]+)$");
        private static readonly Regex s_function = new Regex(@"^\s*(local\s+)?function\s+([\w.:]+)\s*\(");

        private readonly string m_root;
        private readonly string m_project;
        private readonly List<string> m_scripts;
        private readonly int m_delay;
        private readonly Dictionary<string, string[]> m_lines = new Dictionary<string, string[]>();
        private readonly HashSet<string> m_breakpoints = new HashSet<string>();
        private readonly Dictionary<string, string> m_globals = new Dictionary<string, string>();
        private readonly Dictionary<string, string> m_locals = new Dictionary<string, string>();
        private readonly Dictionary<string, int> m_calls = new Dictionary<string, int>();
        private readonly object m_lock = new object();
        private Stream m_stream;
        private bool m_ready, m_running = true, m_stopRequested, m_profiler, m_memoryTrace;
        private string m_resume;
        private string m_function;
        private int m_functionLine, m_allocation;

        public Agent(string root, string project, List<string> scripts, int delay)
        {
            m_root = root;
            m_project = project;
            m_scripts = scripts;
            m_delay = delay;
            foreach (string script in scripts)
                m_lines[script] = File.ReadAllLines(Path.Combine(root, script.Replace('\\', '/')));
        }

        public static int Main(string[] args)
        {
            int port = 11111, delay = 100;
            string root = Directory.GetCurrentDirectory(), project = null;
            List<string> scripts = new List<string>();
            for (int i = 0; i < args.Length; i++)
            {
                switch (args[i])
                {
                    case "--port": port = int.Parse(args[++i]); break;
                    case "--root": root = Path.GetFullPath(args[++i]); break;
                    case "--project": project = args[++i]; break;
                    case "--delay": delay = int.Parse(args[++i]); break;
                    default: scripts.Add(args[i]); break;
                }
            }
            if (scripts.Count == 0)
            {
                Console.Error.WriteLine("usage: SledDebugAgent [--port 11111] [--root dir] [--project name] [--delay ms] script.lua...");
                return 1;
            }

            Agent agent = new Agent(root, project, scripts, delay);
            TcpListener listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Console.WriteLine("SledDebugAgent: listening on 127.0.0.1:" + port);
            while (true)
            {
                using (TcpClient client = listener.AcceptTcpClient())
                {
                    Console.WriteLine("SledDebugAgent: debugger connected");
                    agent.Serve(client.GetStream());
                    Console.WriteLine("SledDebugAgent: debugger disconnected");
                }
            }
        }

        /// <summary>Runs the scripts for one debugger until it leaves.</summary>
        public void Serve(Stream stream)
        {
            m_stream = stream;
            m_ready = false;
            m_running = true;
            m_breakpoints.Clear();
            Thread game = new Thread(Run);
            game.IsBackground = true;

            if (m_project != null)
                Send("pr", m_project, m_root, m_root);
            foreach (string script in m_scripts)
                Send("sc", script.Replace('\\', '/'));
            Send("rdy");
            game.Start();

            StringBuilder pending = new StringBuilder();
            byte[] buffer = new byte[4096];
            int read;
            try
            {
                while ((read = stream.Read(buffer, 0, buffer.Length)) > 0)
                {
                    pending.Append(Encoding.UTF8.GetString(buffer, 0, read));
                    int start, end;
                    while ((start = pending.ToString().IndexOf('{')) != -1 && (end = pending.ToString().IndexOf('}', start)) != -1)
                    {
                        string message = pending.ToString(start + 1, end - start - 1);
                        pending.Remove(0, end + 1);
                        if (!Handle(message))
                            read = 0;
                    }
                    if (read == 0)
                        break;
                }
            }
            catch (IOException)
            {
            }

            lock (m_lock)
            {
                m_stream = null;
                m_resume = "start";
                Monitor.PulseAll(m_lock);
            }
            game.Join();
        }

        private bool Handle(string message)
        {
            string[] fields = message.Split(new char[] { ':' }, 2);
            string[] values = fields.Length > 1 ? fields[1].Split(',') : new string[0];
            lock (m_lock)
            {
                switch (fields[0])
                {
                    case "bp":
                        string key = Key(values[0], int.Parse(values[1]));
                        if (!m_breakpoints.Remove(key))
                            m_breakpoints.Add(key);
                        break;
                    case "connected":
                        m_ready = true;
                        Monitor.PulseAll(m_lock);
                        break;
                    case "start":
                    case "step":
                    case "stepover":
                    case "stepout":
                        m_resume = fields[0];
                        Monitor.PulseAll(m_lock);
                        break;
                    case "stop":
                        m_stopRequested = true;
                        break;
                    case "profiler":
                        m_profiler = !m_profiler;
                        if (!m_profiler)
                            SendProfile();
                        m_calls.Clear();
                        break;
                    case "memorytrace":
                        m_memoryTrace = !m_memoryTrace;
                        break;
                    case "update":
                        // {update:<what>:<name>,...,<value>}: the name follows the scope, the value comes last
                        string[] update = fields[1].Split(new char[] { ':' }, 2);
                        if (update.Length == 2)
                        {
                            string[] parts = update[1].Split(',');
                            (update[0] == "g" ? m_globals : m_locals)[parts[0]] = parts[parts.Length - 1];
                        }
                        break;
                    case "disconnect":
                        return false;
                }
            }
            return true;
        }

        private void Run()
        {
            lock (m_lock)
                while (!m_ready && m_stream != null)
                    Monitor.Wait(m_lock);

            string step = null;
            while (m_running)
            {
                foreach (string script in m_scripts)
                {
                    string[] lines = m_lines[script];
                    m_function = null;
                    m_locals.Clear();
                    for (int i = 0; i < lines.Length; i++)
                    {
                        string text = lines[i].Trim();
                        if (text.Length == 0 || text.StartsWith("--"))
                            continue;
                        int line = i + 1;
                        lock (m_lock)
                        {
                            if (m_stream == null)
                                return;
                            bool breakHere = m_stopRequested || m_breakpoints.Contains(Key(script, line))
                                || step == "step" || step == "stepover"
                                || (step == "stepout" && m_function == null);
                            if (breakHere)
                            {
                                m_stopRequested = false;
                                step = Break(script, line);
                                if (step == null)
                                    return;
                            }
                        }
                        Execute(script, line, text);
                        Thread.Sleep(m_delay);
                    }
                }
            }
        }

        /// <summary>Reports the stop and waits under the lock for the debugger's next command.</summary>
        private string Break(string script, int line)
        {
            string file = script.Replace('\\', '/');
            Send("bp", line.ToString(), file, "s");
            Send("cs", "c");
            string function = m_function ?? "main chunk";
            Send("cs", "n", file, m_functionLine.ToString(), line.ToString(), function, "0");
            int index = 1;
            foreach (KeyValuePair<string, string> local in m_locals)
                Send("cs", "l", local.Key, What(local.Value), local.Value, "0", (index++).ToString(), "4");
            SendGlobals();

            m_resume = null;
            while (m_resume == null)
                Monitor.Wait(m_lock);
            if (m_stream == null)
                return null;
            Send("bp", line.ToString(), file, "c");
            return m_resume;
        }

        private void Execute(string script, int line, string text)
        {
            Match match;
            lock (m_lock)
            {
                if ((match = s_function.Match(text)).Success)
                {
                    m_function = match.Groups[2].Value;
                    m_functionLine = line;
                    m_locals.Clear();
                    if (m_profiler)
                        m_calls[m_function + "," + line + "," + script.Replace('\\', '/')] = m_calls.TryGetValue(m_function + "," + line + "," + script.Replace('\\', '/'), out int calls) ? calls + 1 : 1;
                }
                else if (text == "end" && m_lines[script][line - 1].StartsWith("end"))
                {
                    m_function = null;
                    m_locals.Clear();
                }
                else if ((match = s_print.Match(text)).Success)
                {
                    Send("tty", match.Groups[1].Value);
                }
                else if ((match = s_assign.Match(text)).Success)
                {
                    // Unlike Lua, a plain "name = value" outside a function always writes a
                    // global, even when the main chunk declared that name local.
                    bool local = match.Groups[1].Success || (m_function != null && m_locals.ContainsKey(match.Groups[2].Value));
                    (local ? m_locals : m_globals)[match.Groups[2].Value] = Evaluate(match.Groups[3].Value.Trim('"'));
                    if (m_memoryTrace)
                        Send("mt", "a", "a", "0", match.Groups[3].Value.Length.ToString(), "0", (0x1000 + 16 * m_allocation++).ToString("x8"));
                }
            }
        }

        /// <summary>Works out "name + n" and "name - n" over known numbers; any other value stays as written.</summary>
        private string Evaluate(string value)
        {
            Match match = s_sum.Match(value);
            string known;
            double a, b;
            if (match.Success && (m_locals.TryGetValue(match.Groups[1].Value, out known) || m_globals.TryGetValue(match.Groups[1].Value, out known))
                && double.TryParse(known, NumberStyles.Float, CultureInfo.InvariantCulture, out a)
                && double.TryParse(match.Groups[3].Value, NumberStyles.Float, CultureInfo.InvariantCulture, out b))
                return (match.Groups[2].Value == "+" ? a + b : a - b).ToString(CultureInfo.InvariantCulture);
            return value;
        }

        private void SendGlobals()
        {
            Send("gl", "n");
            foreach (KeyValuePair<string, string> global in m_globals)
                Send("gl", "a", global.Key, What(global.Value), global.Value, "4");
            Send("gl", "f");
        }

        private void SendProfile()
        {
            Send("pi", "n");
            foreach (KeyValuePair<string, int> call in m_calls)
            {
                string[] f = call.Key.Split(',');
                Send("pi", "a", f[0], "0", "0", "0", "0", "0", "0", "0", "0", call.Value.ToString(), f[1], f[2]);
            }
        }

        private static string What(string value)
        {
            double number;
            if (value == "nil")
                return "LUA_TNIL";
            if (value == "true" || value == "false")
                return "LUA_TBOOLEAN";
            // Unlike Lua, a hex numeral such as 0x10 fails this parse and reports as a string.
            if (double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out number))
                return "LUA_TNUMBER";
            if (value.StartsWith("{"))
                return "LUA_TTABLE";
            return "LUA_TSTRING";
        }

        private static string Key(string file, int line)
        {
            return file.Replace('\\', '/').ToLowerInvariant() + ":" + line;
        }

        private void Send(string name, params string[] values)
        {
            Stream stream = m_stream;
            if (stream == null)
                return;
            // the messages have no escaping: a value loses its commas and braces
            for (int i = 0; i < values.Length; i++)
                values[i] = values[i].Replace(',', ' ').Replace('{', '(').Replace('}', ')');
            string message = "{" + name + (values.Length > 0 ? ":" + string.Join(",", values) : "") + "}";
            byte[] bytes = Encoding.UTF8.GetBytes(message);
            try
            {
                stream.Write(bytes, 0, bytes.Length);
            }
            catch (IOException)
            {
            }
        }
    }
}

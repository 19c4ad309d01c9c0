using System;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace Pridaren.Sled.Shared
{
    public class SledTargetConnectionEventArgs : EventArgs
    {
        public SledTargetConnectionEventArgs(string target, string[] message)
        {
            Target = target;
            Message = message;
        }

        /// <summary>The target's name.</summary>
        public string Target { get; private set; }

        /// <summary>A message's fields: its name first, then its values; null for other events.</summary>
        public string[] Message { get; private set; }
    }

    /// <summary>
    /// The TCP link to the debug agent of a target. Both sides send text messages in braces,
    /// "{name}" or "{name:value,value,...}", with no escaping; a received message reaches
    /// TargetMessage as its fields. The IDE sends "{bp:file,line,condition}" to toggle a
    /// breakpoint, "{fn:file,name,line}" per function of the project's scripts, and "{start}",
    /// "{step}", "{stepover}", "{stepout}", "{stop}", "{disconnect}"; the plug-ins send their own.
    /// Events are raised on the thread that called Initialize (the UI thread), in order.
    /// </summary>
    public static class SledTargetConnection
    {
        public static event EventHandler<SledTargetConnectionEventArgs> TargetConnected;
        public static event EventHandler<SledTargetConnectionEventArgs> TargetDisconnected;
        public static event EventHandler<SledTargetConnectionEventArgs> TargetError;
        public static event EventHandler<SledTargetConnectionEventArgs> TargetMessage;

        private static SynchronizationContext s_context;
        private static TcpClient s_client;
        private static NetworkStream s_stream;
        private static string s_targetName;
        private static readonly object s_lock = new object();

        public static bool Connected { get; private set; }
        public static bool Connecting { get; private set; }

        /// <summary>True while the target runs; false while it is stopped at a line.</summary>
        public static bool Debugging { get; set; }

        /// <summary>Variables can be changed while the target is stopped.</summary>
        public static bool CanModifyVariables
        {
            get { return Connected && !Debugging; }
        }

        public static void Initialize()
        {
            s_context = SynchronizationContext.Current;
        }

        public static void Connect(Target target)
        {
            if (Connected || Connecting)
                return;

            Connecting = true;
            s_targetName = target.Name;
            TcpClient client = new TcpClient();
            client.BeginConnect(target.Host, target.Port, result =>
            {
                try
                {
                    client.EndConnect(result);
                }
                catch (Exception ex)
                {
                    client.Close();
                    Raise(() =>
                    {
                        Connecting = false;
                        Fire(TargetError, new string[] { "error", ex.Message });
                    });
                    return;
                }

                Raise(() =>
                {
                    s_client = client;
                    s_stream = client.GetStream();
                    Connecting = false;
                    Connected = true;
                    Debugging = true;
                    Thread reader = new Thread(() => Read(client));
                    reader.IsBackground = true;
                    reader.Start();
                    Fire(TargetConnected, null);
                });
            }, null);
        }

        public static void Disconnect()
        {
            if (!Connected)
                return;

            Connected = false;
            Debugging = false;
            s_client.Close();
            s_client = null;
            s_stream = null;
            Fire(TargetDisconnected, null);
        }

        /// <summary>Tells the target that the IDE leaves, then closes the link.</summary>
        public static void SendDisconnect()
        {
            SendString("{disconnect}");
            Disconnect();
        }

        public static void Start()
        {
            Resume("{start}");
        }

        public static void Step()
        {
            Resume("{step}");
        }

        public static void StepOver()
        {
            Resume("{stepover}");
        }

        public static void StepOut()
        {
            Resume("{stepout}");
        }

        public static void Stop()
        {
            SendString("{stop}");
        }

        public static void SendBreakpoints(IList<ISledNetBreakpoint> breakpoints)
        {
            foreach (ISledNetBreakpoint bp in breakpoints)
                SendString("{bp:" + bp.File + "," + bp.Line + "," + bp.Condition + "}");
        }

        public static void SendFunctions(IDictionary<string, IList<ISledFunction>> functions)
        {
            if (functions == null)
                return;
            foreach (KeyValuePair<string, IList<ISledFunction>> file in functions)
                foreach (ISledFunction function in file.Value)
                    SendString("{fn:" + file.Key + "," + function.Name + "," + function.LineDefined + "}");
        }

        public static void SendString(string message)
        {
            NetworkStream stream = s_stream;
            if (!Connected || stream == null)
                return;

            byte[] bytes = Encoding.UTF8.GetBytes(message);
            try
            {
                lock (s_lock)
                    stream.Write(bytes, 0, bytes.Length);
            }
            catch (Exception ex)
            {
                Raise(() => Fire(TargetError, new string[] { "error", ex.Message }));
            }
        }

        /// <summary>Splits "{name:a,b}" into its fields: name, a, b.</summary>
        public static string[] Split(string message)
        {
            int colon = message.IndexOf(':');
            if (colon == -1)
                return new string[] { message };

            List<string> fields = new List<string>();
            fields.Add(message.Substring(0, colon));
            fields.AddRange(message.Substring(colon + 1).Split(','));
            return fields.ToArray();
        }

        private static void Resume(string command)
        {
            Debugging = true;
            SendString(command);
        }

        private static void Read(TcpClient client)
        {
            StringBuilder pending = new StringBuilder();
            byte[] buffer = new byte[4096];
            Decoder decoder = Encoding.UTF8.GetDecoder();
            char[] chars = new char[buffer.Length];
            try
            {
                NetworkStream stream = client.GetStream();
                int read;
                while ((read = stream.Read(buffer, 0, buffer.Length)) > 0)
                {
                    pending.Append(chars, 0, decoder.GetChars(buffer, 0, read, chars, 0));
                    int start, end;
                    while ((start = pending.ToString().IndexOf('{')) != -1 && (end = pending.ToString().IndexOf('}', start)) != -1)
                    {
                        string[] fields = Split(pending.ToString(start + 1, end - start - 1));
                        pending.Remove(0, end + 1);
                        Raise(() => Fire(TargetMessage, fields));
                    }
                }
            }
            catch (Exception)
            {
                // the link was closed
            }

            Raise(() =>
            {
                if (s_client == client)
                    Disconnect();
            });
        }

        /// <summary>Runs an event on the thread of Initialize, in order; on the calling thread where that has no context.</summary>
        private static void Raise(Action action)
        {
            if (s_context == null)
                action();
            else
                s_context.Post(state => action(), null);
        }

        private static void Fire(EventHandler<SledTargetConnectionEventArgs> handler, string[] message)
        {
            if (handler != null)
                handler(null, new SledTargetConnectionEventArgs(s_targetName, message));
        }
    }
}

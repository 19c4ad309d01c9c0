// Stand-in for the DccComms library: the remoting channel between a tool and the modelling
// program (the DCC) that started it. The host publishes an IDccComms under an id
// (DccCommsServer.Publish); a tool reaches it with DccComms.Get(id) over a .NET remoting IPC
// channel, calls the host's functions by name and may leave sinks for the host's events.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Ipc;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Serialization.Formatters;

namespace DccComms
{
    /// <summary>The host's side of the calls: a function name and its arguments.</summary>
    public interface IDccComms
    {
        object Call(string func, object[] args);
        void CallAsync(string func, object[] args);
    }

    /// <summary>Events the host sends to a tool; it lives in the tool and is called back from the host.</summary>
    public abstract class DccCommsEventSink : MarshalByRefObject
    {
        public abstract void OnDccExit(object sender, EventArgs e);
        public abstract int OnUserEvent(object sender, String eventName, String[] args);

        public override object InitializeLifetimeService() { return null; }
    }

    /// <summary>The object the host publishes: forwards calls to its IDccComms and holds the tools' sinks.</summary>
    public class DccCommsServer : MarshalByRefObject
    {
        private readonly IDccComms _host;
        private readonly List<DccCommsEventSink> _sinks = new List<DccCommsEventSink>();

        public DccCommsServer(IDccComms host) { _host = host; }

        public static DccCommsServer Publish(string id, IDccComms host)
        {
            DccComms.RegisterChannel(id);
            DccCommsServer server = new DccCommsServer(host);
            RemotingServices.Marshal(server, DccComms.ObjectUri);
            return server;
        }

        public object Call(string func, object[] args) { return _host.Call(func, args); }

        [OneWay]
        public void CallAsync(string func, object[] args) { _host.CallAsync(func, args); }

        public void AddEventSink(DccCommsEventSink sink) { lock (_sinks) _sinks.Add(sink); }

        /// <summary>Tells every tool that the host is going; a tool that has gone already is skipped.</summary>
        public void Exit()
        {
            DccCommsEventSink[] sinks;
            lock (_sinks) sinks = _sinks.ToArray();
            foreach (DccCommsEventSink sink in sinks)
            {
                try { sink.OnDccExit(this, EventArgs.Empty); }
                catch (RemotingException) { }
                catch (System.Net.Sockets.SocketException) { }
            }
        }

        public override object InitializeLifetimeService() { return null; }
    }

    /// <summary>A tool's connection to the host published under an id.</summary>
    public class DccComms
    {
        internal const string ObjectUri = "DccComms";
        private static readonly Dictionary<string, DccComms> _connections = new Dictionary<string, DccComms>();
        private static IChannel _channel;
        private readonly DccCommsServer _server;

        private DccComms(DccCommsServer server) { _server = server; }

        /// <summary>One connection per id; the host is first reached by the first call.</summary>
        public static DccComms Get(string id)
        {
            lock (_connections)
            {
                DccComms comms;
                if (!_connections.TryGetValue(id, out comms))
                {
                    RegisterChannel("DccComms-" + System.Diagnostics.Process.GetCurrentProcess().Id);
                    DccCommsServer server = (DccCommsServer)Activator.GetObject(
                        typeof(DccCommsServer), "ipc://" + id + "/" + ObjectUri);
                    comms = new DccComms(server);
                    _connections[id] = comms;
                }
                return comms;
            }
        }

        /// <summary>The process's one channel; it also takes the host's calls back into the sinks.</summary>
        internal static void RegisterChannel(string portName)
        {
            lock (_connections)
            {
                if (_channel != null)
                    return;
                IDictionary props = new Hashtable();
                props["portName"] = portName;
                props["name"] = portName;
                BinaryServerFormatterSinkProvider serverSink = new BinaryServerFormatterSinkProvider();
                serverSink.TypeFilterLevel = TypeFilterLevel.Full;
                _channel = new IpcChannel(props, new BinaryClientFormatterSinkProvider(), serverSink);
                ChannelServices.RegisterChannel(_channel, false);
            }
        }

        public object Call(string func, params object[] args) { return _server.Call(func, args); }

        public void CallAsync(string func, object[] args) { _server.CallAsync(func, args); }

        public void AddEventSink(DccCommsEventSink sink) { _server.AddEventSink(sink); }
    }
}

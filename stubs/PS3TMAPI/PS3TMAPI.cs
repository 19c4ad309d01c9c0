// Stand-in for the vendor's target manager API, through which tools reach a development console. No
// registry serves it and no console is attached here, so this plain replacement keeps one target in the
// process: it answers connect and disconnect, lists its TTY streams, echoes each line sent to it on the
// streams that are listened to, and loads an executable that exists under its home directory. Events are
// queued and handed to their handlers by Kick, which the caller runs from its idle loop.
using System;
using System.Collections.Generic;
using System.IO;

public enum SNRESULT
{
    SN_S_OK = 0,
    SN_E_NOT_INITIALISED = -1,
    SN_E_BAD_TARGET = -2,
    SN_E_NOT_CONNECTED = -3,
    SN_E_BAD_PARAM = -4,
    SN_E_FILE_ERROR = -5,
}

public static class PS3TMAPI
{
    public delegate int EnumerateTargetsExCallback(int target);
    public delegate void TTYCallback(int target, SNRESULT result, string data);
    public delegate void TargetEventCallback(int target, SNRESULT result, TargetEvent[] events);

    public struct TargetInfo
    {
        public uint Flags;
        public int Target;
        public string Name;
        public string Type;
        public string Info;
        public string HomeDir;
        public string FSDir;
    }

    public struct TCPIPConnectProperties
    {
        public string IPAddress;
        public uint Port;
    }

    public struct TTYStream
    {
        public uint Index;
        public string Name;
    }

    public enum TargetEventType
    {
        TargetSpecific,
    }

    public struct TargetEvent
    {
        public TargetEventType Type;
    }

    private const int LocalTarget = 0;
    private const uint StreamCount = 10;
    private const uint Connected = 0;
    private const uint NotConnected = 2;

    private static bool ms_initialised;
    private static bool ms_connected;
    private static string ms_homeDir;
    private static uint ms_lastProcessId;
    private static TargetEventCallback ms_targetEvents;
    private static Dictionary<uint, TTYCallback> ms_ttyHandlers = new Dictionary<uint, TTYCallback>();
    private static Queue<Action> ms_pending = new Queue<Action>();

    public static bool SUCCEEDED(SNRESULT result) { return result >= 0; }
    public static bool FAILED(SNRESULT result) { return result < 0; }

    public static SNRESULT InitTargetComms()
    {
        if (!ms_initialised)
        {
            ms_homeDir = Environment.CurrentDirectory;
            ms_initialised = true;
        }
        return SNRESULT.SN_S_OK;
    }

    public static SNRESULT EnumerateTargets(EnumerateTargetsExCallback callback)
    {
        SNRESULT result = Check(LocalTarget, false);
        if (SUCCEEDED(result))
        {
            // Only target 0 is reported, and the callback runs once, whereas the real target
            // manager calls back for each target it has configured.
            callback(LocalTarget);
        }
        return result;
    }

    public static SNRESULT GetTargetInfo(ref TargetInfo info)
    {
        SNRESULT result = Check(info.Target, false);
        if (SUCCEEDED(result))
        {
            // Name, type and info are fixed text, and both directories are the working directory
            // taken at InitTargetComms, not a console's own settings.
            info.Name = "Local";
            info.Type = "Stand-in";
            info.Info = "Target manager stand-in on " + Environment.MachineName;
            info.HomeDir = ms_homeDir;
            info.FSDir = ms_homeDir;
        }
        return result;
    }

    public static SNRESULT GetConnectionInfo(int target, ref TCPIPConnectProperties properties)
    {
        SNRESULT result = Check(target, false);
        if (SUCCEEDED(result))
        {
            properties.IPAddress = "localhost";
        }
        return result;
    }

    public static SNRESULT Connect(int target, string application)
    {
        SNRESULT result = Check(target, false);
        if (SUCCEEDED(result) && !ms_connected)
        {
            ms_connected = true;
            RaiseTargetEvent();
        }
        return result;
    }

    public static SNRESULT Disconnect(int target)
    {
        SNRESULT result = Check(target, true);
        if (SUCCEEDED(result))
        {
            ms_connected = false;
            lock (ms_ttyHandlers)
            {
                ms_ttyHandlers.Clear();
            }
            RaiseTargetEvent();
        }
        return result;
    }

    public static SNRESULT GetConnectStatus(int target, out uint status, out string usage)
    {
        status = ms_connected ? Connected : NotConnected;
        usage = ms_connected ? "Connected" : "Not connected";
        return Check(target, false);
    }

    public static SNRESULT RegisterTargetEventHandler(int target, TargetEventCallback callback)
    {
        SNRESULT result = Check(target, false);
        if (SUCCEEDED(result))
        {
            ms_targetEvents += callback;
        }
        return result;
    }

    public static SNRESULT ListTTYStreams(int target, out TTYStream[] streams)
    {
        streams = new TTYStream[StreamCount];
        for (uint i = 0; i < StreamCount; i++)
        {
            streams[i].Index = i;
            streams[i].Name = "USER " + i;
        }
        return Check(target, true);
    }

    public static SNRESULT RegisterTTYEventHandler(int target, uint stream, TTYCallback callback)
    {
        SNRESULT result = CheckStream(target, stream);
        if (SUCCEEDED(result))
        {
            lock (ms_ttyHandlers)
            {
                ms_ttyHandlers[stream] = callback;
            }
        }
        return result;
    }

    public static SNRESULT CancelTTYEventHandler(int target, uint stream)
    {
        SNRESULT result = CheckStream(target, stream);
        lock (ms_ttyHandlers)
        {
            ms_ttyHandlers.Remove(stream);
        }
        return result;
    }

    /// <summary>
    /// The target echoes the text on every stream that has a handler.
    /// </summary>
    public static SNRESULT SendTTY(int target, uint stream, string text)
    {
        SNRESULT result = CheckStream(target, stream);
        if (SUCCEEDED(result))
        {
            lock (ms_ttyHandlers)
            {
                foreach (TTYCallback handler in ms_ttyHandlers.Values)
                {
                    TTYCallback h = handler;
                    // The real SendTTY delivers the text to the console. Here it is queued back to
                    // every registered stream handler, whatever stream was named, and reaches them
                    // only at the next Kick.
                    Post(delegate { h(target, SNRESULT.SN_S_OK, text); });
                }
            }
        }
        return result;
    }

    /// <summary>
    /// Loads a file that exists under the target's home directory and gives it a new process id.
    /// </summary>
    public static SNRESULT ProcessLoad(int target, uint priority, string fileName, int argCount, string[] args,
        int envCount, string[] env, out uint processId, out ulong entryPoint, uint flags)
    {
        processId = 0;
        entryPoint = 0;
        SNRESULT result = Check(target, true);
        if (FAILED(result))
        {
            return result;
        }
        // Nothing is loaded onto a console or run. The stub only checks that the file exists under
        // the home directory. It then hands out the next counter value as the process id and
        // leaves entryPoint at 0.
        if (!File.Exists(Path.Combine(ms_homeDir, fileName)))
        {
            return SNRESULT.SN_E_FILE_ERROR;
        }
        processId = ++ms_lastProcessId;
        return SNRESULT.SN_S_OK;
    }

    /// <summary>
    /// Hands every queued event to its handler on the calling thread.
    /// </summary>
    public static SNRESULT Kick()
    {
        while (true)
        {
            Action next;
            lock (ms_pending)
            {
                if (ms_pending.Count == 0)
                {
                    return SNRESULT.SN_S_OK;
                }
                next = ms_pending.Dequeue();
            }
            next();
        }
    }

    private static SNRESULT Check(int target, bool mustBeConnected)
    {
        if (!ms_initialised)
        {
            return SNRESULT.SN_E_NOT_INITIALISED;
        }
        if (target != LocalTarget)
        {
            return SNRESULT.SN_E_BAD_TARGET;
        }
        return mustBeConnected && !ms_connected ? SNRESULT.SN_E_NOT_CONNECTED : SNRESULT.SN_S_OK;
    }

    private static SNRESULT CheckStream(int target, uint stream)
    {
        return stream >= StreamCount ? SNRESULT.SN_E_BAD_PARAM : Check(target, true);
    }

    private static void RaiseTargetEvent()
    {
        TargetEvent[] events = { new TargetEvent { Type = TargetEventType.TargetSpecific } };
        Post(delegate
        {
            TargetEventCallback handlers = ms_targetEvents;
            if (handlers != null)
            {
                handlers(LocalTarget, SNRESULT.SN_S_OK, events);
            }
        });
    }

    private static void Post(Action action)
    {
        lock (ms_pending)
        {
            ms_pending.Enqueue(action);
        }
    }
}

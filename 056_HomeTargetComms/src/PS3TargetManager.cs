using System;
using System.Collections.Generic;
using System.Reflection;

namespace Home.TargetComms
{
    /// <summary>
    /// Provides a list of targets on the PC, and allows targets to be connected/disconnected.
    /// </summary>
    public static class PS3TargetManager
    {
        #region Public Events - subscribe to these events!
        /// <summary>
        /// Delegate to be called when the application starts to connect to a target.
        /// </summary>
        /// <param name="target"> The <see cref="PS3Target"/> that the application is connecting to </param>
        public delegate void ConnectHandler(PS3Target target);

        /// <summary>
        /// Delegate used for asynchronous connecting and connect failures.
        /// </summary>
        /// <param name="target"> The <see cref="PS3Target"/> that the application is connecting to </param>
        /// <param name="result"> The result of the connect call to target manager </param>
        public delegate void ConnectCompleteHandler(PS3Target target, SNRESULT result);

        /// <summary>
        /// Called when the user requests a connection to a target via <see cref="ConnectToTarget"/>
        /// </summary>
        public static event ConnectHandler OnConnecting;

        /// <summary>
        /// Called when the user has connected to the target.
        /// </summary>
        /// <remarks>
        /// If connecting asynchronously (<see cref="ConnectToTargetAsync"/>), the subscriber to
        /// this delegate is responsible for checking the target status after connecting.
        /// </remarks>
        public static event ConnectHandler OnConnected;

        /// <summary>
        /// Called when we have failed to connect to the target for some reason
        /// </summary>
        public static event ConnectCompleteHandler OnConnectFailed;

        /// <summary>
        /// Called when the user disconnects from a target.
        /// </summary>
        public static event ConnectHandler OnDisconnected;
        #endregion

        #region Fields

        /// <summary>
        /// Set only when a connect reports success; cleared only when that same target is
        /// disconnected through this class.
        /// </summary>
        private static PS3Target m_connectedTarget;
        private static Dictionary<string, PS3Target> m_targetMap = new Dictionary<string, PS3Target>();
        private static bool m_isInitialised = false;
        /// <summary>
        /// Set between PreConnect and AsyncConnectComplete so Target_ConnectStatusChanged does not
        /// start a second connect while one is in progress.
        /// </summary>
        private static bool m_connecting = false;

        #endregion

        /// <summary>
        /// Initialises the TM API if this has not been done yet.
        /// </summary>
        public static void Initialise()
        {
            // Guard makes repeated calls harmless; the flag is only set after a successful init,
            // so a failed init can be retried.
            if (!IsInitialised)
            {
                SNRESULT result = PS3TMAPI.InitTargetComms();
                PS3TargetUtils.ThrowOnError(result);
                m_isInitialised = true;
            }
        }

        /// <summary>
        /// Enumerates the targets known to the target manager and adds them to the target list.
        /// </summary>
        public static void BuildTargetList()
        {
            // Entries are added or overwritten by name, not cleared, so rebuilding keeps targets
            // that are no longer listed.
            PS3TMAPI.EnumerateTargetsExCallback callback = new PS3TMAPI.EnumerateTargetsExCallback(OnGotTarget);
            SNRESULT result = PS3TMAPI.EnumerateTargets(callback);
            PS3TargetUtils.ThrowOnError(result);
        }

        /// <summary>
        /// Synchronously connect to target.
        /// </summary>
        /// <param name="targetName"> Name of the target to connect to. </param>
        public static void ConnectToTarget(string targetName)
        {
            PS3Target target = PreConnect(targetName);

            SNRESULT result = target.Connect();
            // Completion handlers and OnConnectFailed have already run inside target.Connect
            // before this throws.
            if (!PS3TMAPI.SUCCEEDED(result))
            {
                throw new PS3TargetException(result);
            }
        }
        
        /// <summary>
        /// Asynchronously connect to target.
        /// </summary>
        /// <param name="targetName"> Name of the target to connect to. </param>
        /// <param name="userConnectCallback"> User callback to be registered called when the asynchronous request completes. </param>
        /// <returns></returns>
        public static IAsyncResult ConnectToTargetAsync(string targetName, ConnectCompleteHandler userConnectCallback)
        {
            PS3Target target = PreConnect(targetName);

            // Errors from the connect itself arrive through the callbacks and OnConnectFailed
            // rather than as exceptions here.
            return target.ConnectAsync(userConnectCallback);
        }

        private static PS3Target PreConnect(string targetName)
        {
            PS3Target target = GetTarget(targetName);

            if (target == null)
                throw new TargetNotFoundException(targetName);

            // Set before OnConnecting runs, so status events raised from handlers do not trigger
            // an automatic connect.
            m_connecting = true;
            if (OnConnecting != null)
            {
                OnConnecting(target);
            }

            return target;
        }
        
        /// <summary>
        /// Called once an asynchronous connect request completes and calls this class
        /// back.
        /// </summary>
        /// <param name="target"> Target we are connecting to. </param>
        /// <param name="result"> Result of <see cref="PS3Target.ConnectAsync"/></param>
        public static void AsyncConnectComplete(PS3Target target, SNRESULT result)
        {
            if (PS3TMAPI.SUCCEEDED(result))
            {
                // A later successful connect replaces the previous ConnectedTarget without
                // disconnecting it.
                ConnectedTarget = target;

                if (OnConnected != null)
                {
                    OnConnected(target);
                }
            }
            else
            {
                if (OnConnectFailed != null)
                {
                    OnConnectFailed(target, result);
                }
            }

            // Cleared on both success and failure so that automatic connect and disconnect in
            // Target_ConnectStatusChanged work again.
            m_connecting = false;
        }

        /// <summary>
        /// Disconnects the current target if connected
        /// </summary>
        public static void Disconnect()
        {
            if (!IsConnectedToTarget)
            {
                return;
            }

            Disconnect(ConnectedTarget.Name);
        }

        /// <summary>
        /// Disconnects the specified target
        /// </summary>
        /// <param name="targetName">Name of the target to disconnect</param>
        public static void Disconnect(string targetName)
        {
            PS3Target target = GetTarget(targetName);

            if (target == null)
            {
                throw new TargetNotFoundException(targetName);
            }

            // This may throw PS3TargetException, in which case ConnectedTarget stays set and
            // OnDisconnected is not raised.
            target.Disconnect();

            // Only do all this stuff if we are disconnecting from the connected target - we could
            // be disconnecting from some other target, so make sure we don't do any of
            // this processing if that is the case
            if (IsConnectedToTarget && targetName == ConnectedTarget.Name)
            {
                ConnectedTarget = null;

                if (OnDisconnected != null)
                {
                    OnDisconnected(target);
                }
            }
        }

        /// <summary>
        /// Informs TMAPI that it needs to update any event information.  Should be called frequently during
        /// an App's idle cycle.  Generally you would call it once per idle, or a few times per second.
        /// However, appropriate handling of this command and event routing is left to the user of the
        /// TMAPI
        /// </summary>
        public static void Update()
        {
            // Target manager callbacks such as TTY output and target events are dispatched from
            // here, so they run on the thread that calls Update.
            PS3TMAPI.Kick();
        }
        #region Convenience Properties
        /// <summary>
        /// The <see cref="PS3Target"/> that we are connected to, null if we are not connected.
        /// </summary>
        public static PS3Target ConnectedTarget
        {
            get
            {
                return m_connectedTarget;
            }
            private set
            {
                m_connectedTarget = value;
            }
        }
		
        /// <summary>
        /// Convenience Property - gets whether or not we are connected to a valid target
        /// </summary>
        public static bool IsConnectedToTarget
        {
            get
            {
                return (ConnectedTarget != null);
            }
        }

        /// <summary>
        /// Returns the names of the targets that we discovered on the PC.
        /// </summary>
        public static Dictionary<string, PS3Target>.KeyCollection TargetNames
        {
            get
            {
                return m_targetMap.Keys;
            }
        }

        /// <summary>
        /// Returns the <see cref="PS3Target"/>s that we discovered on the PC.
        /// </summary>
        public static Dictionary<string, PS3Target>.ValueCollection Targets
        {
            get
            {
                return m_targetMap.Values;
            }
        }

        /// <summary>
        /// Returns whether or not we have initialised the target manager and the TM API.
        /// </summary>
        public static bool IsInitialised
        {
            get
            {
                return m_isInitialised;
            }
        }

        /// <summary>
        /// Use this to find a particular target.
        /// </summary>
        /// <param name="name"> Name of the target we should search for </param>
        /// <returns> The target if it is found, <c>null</c> otherwise. </returns>
        public static PS3Target GetTarget(string name)
        {
            // Throws ArgumentNullException for a null name, since Dictionary does not accept null
            // keys.
            if (!m_targetMap.ContainsKey(name))
            {
                return null;
            }

            return m_targetMap[name];
        }

        /// <summary>
        /// Gets a value indicating whether the running application is HdkApi.
        /// </summary>
        public static bool IsHdkApiApp
        {
            get
            {
                // GetEntryAssembly is null when called from unmanaged hosts, which would throw
                // here.
                return Assembly.GetEntryAssembly().FullName.StartsWith("HdkApi");
            }
        }
        #endregion

        #region Private Helpers

        /// <summary>
        /// Called once per target found during enumeration; it returns 0 after each target.
        /// </summary>
        private static int OnGotTarget(int id)
        {
            PS3TMAPI.TargetInfo targetInfo = new PS3TMAPI.TargetInfo();
            // Requests all fields of the target info structure.
            targetInfo.Flags = 255u;
            targetInfo.Target = id;
            SNRESULT result = PS3TMAPI.GetTargetInfo(ref targetInfo);
            PS3TargetUtils.ThrowOnError(result);

            PS3TMAPI.TCPIPConnectProperties connectProps = default(PS3TMAPI.TCPIPConnectProperties);
            // The result of this call is not checked; connectProps stays at its default values if
            // it fails.
            result = PS3TMAPI.GetConnectionInfo(id, ref connectProps);

            PS3Target target = PS3Target.Create(id, targetInfo, connectProps);
            // Targets are keyed by name, so two targets with the same name leave only the last one
            // in the map.
            m_targetMap[target.Name] = target;
            // Re-enumerating adds this handler to a new PS3Target object each time, so earlier
            // objects stay subscribed.
            target.ConnectStatusChanged += Target_ConnectStatusChanged;

            return 0;
        }

        private static void Target_ConnectStatusChanged(PS3Target target, ConnectStatus status)
        {
            // A target that becomes Connected outside this class is adopted automatically, unless
            // we already hold a connection or a connect is in progress.
            if (!IsConnectedToTarget && !m_connecting && status == ConnectStatus.Connected)
            {
                // This is a synchronous connect inside an event callback; failure throws out of
                // the target event handler.
                ConnectToTarget(target.Name);
                return;
            }

            // Any status other than Connected, including Connecting or InUse, drops the current
            // connection.
            if (IsConnectedToTarget && target.Name == ConnectedTarget.Name && status != ConnectStatus.Connected)
            {
                Disconnect(ConnectedTarget.Name);
            }
        }

        #endregion
    }
}

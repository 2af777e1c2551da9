/*
 * Unity component that owns the server connection. On first enable it publishes itself through
 * CoreObjectManager, builds a signed WWWRequestManager from a ConnectionConfig, and constructs and
 * starts the configured online services. Each frame, Update watches network reachability, retries
 * a /handshake request while not ready, and pumps the request manager. The manager becomes ready
 * only when a handshake response carries an address, and SendRequest rejects requests until then.
 * It also routes failed requests to handlers registered per server error code or HTTP status.
 */
namespace MelriLor.FenbeLio
{
    using AppIntegration;
    using Core;
    using System;
    using System.Collections.Generic;
    using System.Security.Cryptography;
    using System.Text;
    using UnityEngine;

    public class FenbeLioManager : MonoBehaviour, IRequestErrorHandler, IRequestManager, IOnlineServiceManager
    {
        #region editor
        /// <summary>
        /// Connect() prefers a ConnectionConfig from ProjectConfig when one exists. Connect(config)
        /// replaces this field and rebuilds the request manager when a different config is passed.
        /// </summary>
        [SerializeField]
        [Tooltip("Only for local play - overridden in builds")]
        private ConnectionConfig m_connectionConfig;

        [SerializeField]
        private NetworkLogLevel m_logLevel;

        [SerializeField]
        private ForceUpgradeHandler m_upgradeHandler;

        /// <summary>
        /// Lists the service and version pairs that Initialise builds through ServiceFactory; when
        /// unset, ServiceVersionConfig.DefaultConfig is used.
        /// </summary>
        [SerializeField]
        ServiceVersionConfig m_servicesUsed;

        /// <summary>
        /// How often we retry a connection failing
        /// </summary>
        [SerializeField]
        private float m_reconnectRetryWait = 10;

        /// <summary>
        /// Request Timeout in seconds.
        /// </summary>
        [SerializeField]
        private float m_requestTimeout = 15;

        /// <summary>
        /// Gates the automatic reconnect in Update; Connect(config) sets it back to true.
        /// </summary>
        [SerializeField]
        private bool m_connectAutomatically = true;

        #endregion
        #region vars

        /// <summary>
        /// XORed byte by byte with the config's secret bytes in GetHasher to form the signing key.
        /// </summary>
        private static readonly byte[] c_controlBytes = new byte[] { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };

        private WWWRequestManager m_requestManager;
        private bool m_isReady = false;
        private List<OnlineService> m_services = new List<OnlineService>();
        private NetworkState.Status m_networkReachability;
        /// <summary>
        /// Starts at float.MinValue, so the first reconnect check in Update passes at once. A
        /// failed handshake moves it m_reconnectRetryWait seconds ahead.
        /// </summary>
        private float m_nextReConnectTime = float.MinValue;
        /// <summary>
        /// Non-null while a handshake is in flight, so Update and DoHandshake skip sending another.
        /// OnHandshakeCompleted clears it.
        /// </summary>
        private Request m_handshakeRequest;
        /// <summary>
        /// Keyed by server error code. Each list runs in the order handlers were added, and a
        /// handler added twice runs once per entry.
        /// </summary>
        private Dictionary<Error, List<HandleRequestError>> m_fenbeLioErrorHandlers = new Dictionary<Error, List<HandleRequestError>>();
        private Dictionary<int, List<HandleRequestError>> m_httpErrorHandlers = new Dictionary<int, List<HandleRequestError>>();
        /// <summary>
        /// Kept so CreateRequestManager can reapply the header when the request manager is rebuilt
        /// for a new config.
        /// </summary>
        private string m_languageAcceptHeader;
        /// <summary>
        /// Set at the end of Initialise, after all services have been started; AddService uses it
        /// to decide whether to start a service at once.
        /// </summary>
        private bool m_initialised = false;
        #endregion

        /// <summary>
        /// Event for whenever the manager becomes ready/not-ready.
        /// </summary>
        public event Action<FenbeLioManager, bool> ReadyStateChanged;

        /// <summary>
        /// Fires once all the services are constructed and ready to roll.
        /// </summary>
        public event Action<FenbeLioManager> Initialised;

        void IRequestManager.UpdateRequests()
        {
            //not used in the as we are managing the requestmanager directly
        }

        /// <summary>
        /// Fenbelio and HTTP handlers both run for one request, fenbelio ones first. A handler that
        /// adds or removes handlers for the same code while running changes the list being walked.
        /// </summary>
        void IRequestErrorHandler.HandleErrors(Request request)
        {
            // A request without a status has nothing to match against, so no handler runs.
            if (request.Status == null)
            {
                return;
            }

            List<HandleRequestError> callbacks;
            if (m_fenbeLioErrorHandlers.TryGetValue(request.Status.FenbeLioError, out callbacks))
            {
                for (int i = 0; i < callbacks.Count; ++i)
                {
                    callbacks[i].Invoke(request);
                }
            }

            if (m_httpErrorHandlers.TryGetValue(request.Status.HttpStatusCode, out callbacks))
            {
                for (int i = 0; i < callbacks.Count; ++i)
                {
                    callbacks[i].Invoke(request);
                }
            }
        }

        /// <summary>
        /// Attach an error handler to a specific error return code from the server.
        /// </summary>
        /// <param name="errorCode"></param>
        /// <param name="handler"></param>
        void IRequestErrorHandler.AddErrorHandler(Error errorCode, HandleRequestError handler)
        {
            List<HandleRequestError> callbacks;
            // The list is created on first use of a code so later additions append to it; the HTTP
            // variant below works the same way.
            if (!m_fenbeLioErrorHandlers.TryGetValue(errorCode, out callbacks))
            {
                callbacks = new List<HandleRequestError>();
                m_fenbeLioErrorHandlers[errorCode] = callbacks;
            }

            callbacks.Add(handler);
        }

        /// <summary>
        /// Attach an error handler to any request that produces a specific HTTP error
        /// </summary>
        /// <param name="httpStatusCode"></param>
        /// <param name="handler"></param>
        void IRequestErrorHandler.AddErrorHandler(int httpStatusCode, HandleRequestError handler)
        {
            List<HandleRequestError> callbacks;
            if (!m_httpErrorHandlers.TryGetValue(httpStatusCode, out callbacks))
            {
                callbacks = new List<HandleRequestError>();
                m_httpErrorHandlers[httpStatusCode] = callbacks;
            }

            callbacks.Add(handler);
        }

        void IRequestErrorHandler.RemoveErrorHandler(Error errorCode, HandleRequestError handler)
        {
            List<HandleRequestError> callbacks;
            if (m_fenbeLioErrorHandlers.TryGetValue(errorCode, out callbacks))
            {
                // Removes one matching entry. An unknown code or handler is ignored, and an
                // emptied list stays in the dictionary.
                callbacks.Remove(handler);
            }
        }

        void IRequestErrorHandler.RemoveErrorHandler(int httpStatusCode, HandleRequestError handler)
        {
            List<HandleRequestError> callbacks;
            if (m_httpErrorHandlers.TryGetValue(httpStatusCode, out callbacks))
            {
                callbacks.Remove(handler);
            }
        }

        public bool IsReady
        {
            get
            {
                return m_isReady;
            }
            set
            {
                // ReadyStateChanged fires only on a real transition, so setting false while
                // already not ready raises nothing.
                bool changed = (value != m_isReady);
                m_isReady = value;
                if (changed && ReadyStateChanged != null)
                {
                    ReadyStateChanged.Invoke(this, m_isReady);
                }
            }
        }

        public float RequestTimeout
        {
            get
            {
                return m_requestTimeout;
            }

            set
            {
                m_requestTimeout = value;
            }
        }

        private void Update()
        {
            // Once we go down to none we need to treat ourselves as being offline
            // for a time.
            if (m_networkReachability != NetworkState.Status.Offline &&
                NetworkState.CurrentState == NetworkState.Status.Offline)
            {
                IsReady = false;
            }
            // Stored after the comparison, so the next frame compares against this frame's state;
            // only an online-to-offline transition clears readiness here.
            m_networkReachability = NetworkState.CurrentState;

            // Reconnects only when not ready, online, auto-connect is on, no handshake is in
            // flight and the retry time has passed. For example, a handshake that fails at 42 s
            // realtime with the default 10 s wait allows the next attempt after 52 s.
            if ((!IsReady) && (m_networkReachability != NetworkState.Status.Offline) &&
                m_connectAutomatically &&
                (m_handshakeRequest == null || m_handshakeRequest.IsComplete) &&
                Time.realtimeSinceStartup > m_nextReConnectTime)
            {
                // We want to be connected, but are not. Try reconnecting.
                Connect();
            }

            //update these in case they changed in the editor
            m_requestManager.LogLevel = m_logLevel;
            // Pushed every frame so that inspector edits reach the current request manager,
            // including one rebuilt by Connect.
            m_requestManager.RequestTimeout = m_requestTimeout;
            // This class's own IRequestManager.UpdateRequests is empty; requests advance only
            // through this call on the inner manager.
            m_requestManager.UpdateRequests();
        }

        private void OnEnable()
        {
            // Initialise runs only on the first enable; re-enabling keeps the existing services.
            if (!m_initialised)
            {
                Initialise();
            }
        }

        public void ForceDisconnect()
        {
            m_connectAutomatically = !m_connectAutomatically;
            m_networkReachability = NetworkState.Status.Offline;
            IsReady = false;
        }

        /// <summary>
        /// Connect using the current config in the FenbeLioManager
        /// </summary>
        public void Connect()
        {
            // A config from ProjectConfig overrides the serialized one.
            ConnectionConfig appConfig = ProjectConfig.Instance.GetConfig<ConnectionConfig>();
            Connect(appConfig != null ? appConfig : m_connectionConfig);
        }

        /// <summary>
        /// Creates an online connection using a supplied config
        /// </summary>
        /// <param name="newConfig"></param>
        public void Connect(ConnectionConfig newConfig)
        {
            if (newConfig == null)
            {
                Log.Error("Attempting to connect with ConnectionConfig of null");
                return;
            }

            // The assert reports when the manager is already ready; the if below still makes the
            // call do nothing in that case.
            UnityEngine.Debug.Assert(!IsReady);

            UnityEngine.Debug.Log(string.Format("Connecting with ConnectionConfig:{0}", newConfig.name));

            if (!IsReady)
            {
                m_connectAutomatically = true;

                // The request manager, with a freshly derived signing key, is rebuilt only when
                // the config changes or none exists yet; reconnecting with the same config reuses
                // it.
                if (m_connectionConfig != newConfig || m_requestManager == null)
                {
                    m_connectionConfig = newConfig;
                    CreateRequestManager();
                }

                // DoHandshake skips sending when a handshake is already in flight.
                DoHandshake();
            }
        }

        public void SendRequest(Request r)
        {
            if (!IsReady)
            {
                // A request sent while not ready is completed at once with ServiceUnavailable
                // rather than queued. The handshake avoids this check by going to m_requestManager
                // directly.
                r.Complete(new RequestStatus(Error.ServiceUnavailable, "SERVER NOT READY!"), null, false);
                return;
            }

            m_requestManager.SendRequest(r);
        }

        public void SetLanguageAcceptHeader(string content)
        {
            m_languageAcceptHeader = content;
            // m_requestManager is dereferenced here, so Initialise or Connect must have built it
            // first.
            m_requestManager.SetLanguageAcceptHeader(content);
        }

        public void SetLanguageAcceptHeader(SystemLanguage language)
        {
            SetLanguageAcceptHeader(SystemLanguageHeaderMappings.GetHeaderStringFromSystemLanguage(language));
        }

        public T GetService<T>() where T : OnlineService
        {
            // Returns the first registered service assignable to T, so a query for a base type
            // returns the earliest matching subclass; returns null when none matches.
            for (int i = 0; i < m_services.Count; ++i)
            {
                T availService = m_services[i] as T;
                if (availService != null)
                {
                    return availService;
                }
            }

            return null;
        }

        public void AddService<T>(T service) where T : OnlineService
        {
            // A service added before Initialise finishes is only listed, and Initialise's own loop
            // starts it. For example, a service added from an Initialised handler is started there
            // exactly once.
            bool shouldStart = m_initialised;
            m_services.Add(service);

            if (shouldStart)
            {
                service.Start(this, this);
            }
        }

        private void Initialise()
        {
            // Publishing these first lets services reach the manager through CoreObjectManager
            // during their Start.
            CoreObjectManager.ServiceManager = this;
            CoreObjectManager.ServerConnection = this;
            CoreObjectManager.Downloader = GetComponent<WWWDownloader>() ?? gameObject.AddComponent<WWWDownloader>();
            // Builds the request manager from m_connectionConfig, so that field must be set before
            // the first enable.
            CreateRequestManager();

            // quick default check for sanity
            if (m_servicesUsed == null)
            {
                m_servicesUsed = ServiceVersionConfig.DefaultConfig;
            }

            foreach (var serviceVersion in m_servicesUsed.SelectedServices)
            {
                // Create all of the services we are using.
                OnlineService serviceToStart = ServiceFactory.Instance.ConstructService(serviceVersion.Service, serviceVersion.Version);

                // Null results from the factory are skipped without error.
                if (serviceToStart != null)
                {
                    m_services.Add(serviceToStart);
                }
            }

            if (m_upgradeHandler == null)
            {
                // Create a default upgrade handler
                m_upgradeHandler = gameObject.AddComponent<ForceUpgradeHandler>();
                // The fallback alert shows these placeholder values unless the properties are set
                // later.
                m_upgradeHandler.Title = "APP MUST SET";
                m_upgradeHandler.Body = "APP MUST SET";
                m_upgradeHandler.Button = "APP MUST SET";
                m_upgradeHandler.URL = "http://app-store.example";
            }

            ((IRequestErrorHandler)this).AddErrorHandler(Error.OldAppVersion, m_upgradeHandler.HandleUpgradeError);

            // Fires before any service starts, so subscribers can add services or error handlers
            // before a handshake is sent.
            if (Initialised != null)
            {
                Initialised.Invoke(this);
            }

            //moved down here so our handshake behaviours can be added before handshake response comes back
            foreach (var service in m_services)
            {
                service.Start(this, this);
            }

            m_initialised = true;
        }

        private void CreateRequestManager()
        {
            // Each rebuild derives a fresh HMAC key from the current config's secret.
            m_requestManager = new WWWRequestManager(m_connectionConfig, GetHasher(), this)
            {
                RequestTimeout = m_requestTimeout
            };

            // Only a previously set header is reapplied; otherwise no language header is set here.
            if(!string.IsNullOrEmpty(m_languageAcceptHeader))
            {
                m_requestManager.SetLanguageAcceptHeader(m_languageAcceptHeader);
            }
        }

        private HashAlgorithm GetHasher()
        {
            // The key length follows the secret's length. Entries past the control array's length
            // keep their default value because the loop stops at the shorter of the two arrays.
            byte[] hash = new byte[m_connectionConfig.AppSecretBytes.Bytes.Length];
            for (int i = 0; i < m_connectionConfig.AppSecretBytes.Bytes.Length && i < c_controlBytes.Length; ++i)
            {
                hash[i] = (byte)(m_connectionConfig.AppSecretBytes.Bytes[i] ^ c_controlBytes[i]);
            }

            string key = string.Empty;
            // Each byte becomes two lowercase hex digits, so the bytes 0xAB, 0x01 give "ab01". The
            // HMAC-SHA1 key is this text encoded with Encoding.Default, not the raw bytes.
            for (int i = 0; i < hash.Length; ++i)
            {
                key += string.Format("{0}", hash[i].ToString("x2"));
            }

            return new HMACSHA1(Encoding.Default.GetBytes(key));
        }

        private void DoHandshake()
        {
            if (!IsReady)
            {
                if (m_handshakeRequest == null || m_handshakeRequest.IsComplete)
                {
                    // RequiresSession is false so the request can go out before any session
                    // exists.
                    m_handshakeRequest = new Request("/handshake")
                    {
                        RequiresSession = false
                    };

                    m_handshakeRequest.SetCompleteCallback(OnHandshakeCompleted);

                    //use the base version here
                    m_requestManager.SendRequest(m_handshakeRequest);
                }
            }
        }

        private void OnHandshakeCompleted(Request r)
        {
            string actualUrl = null;
            // Readiness needs a successful response whose data holds an "address" string; anything
            // else counts as a failure.
            if (r.IsSuccessful && r.ResponseData != null &&
                Helpers.TryGetTypedValue(r.ResponseData, "address", out actualUrl))
            {
                IsReady = true;

                // From here on, the shared config object carries the address the server returned.
                m_connectionConfig.ServerURL = actualUrl; // Assume it is the same
            }
            else
            {
                // A failure only delays the next Update-driven attempt; IsReady stays false.
                m_nextReConnectTime = Time.realtimeSinceStartup + m_reconnectRetryWait;
            }
            // Cleared in both branches so that the next DoHandshake or Update check can send
            // again.
            m_handshakeRequest = null;
        }
    }
}

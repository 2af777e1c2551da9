/*
 * Manages the connection to the FenbeLio backend and user sign-in, and keeps the signed-in user's
 * credentials in KeyValueStorage between runs. Start restores the stored FenbeLio ID and registers
 * for push notifications. WaitForFenbeLioConnection is a coroutine that polls until the backend is
 * ready. Each of the two login methods builds a ServerTaskMachine: one for auto-login from stored
 * credentials, one for Facebook sign-in. Only one machine runs at a time: m_currentMachine is set
 * when a login starts and cleared in OnLoginTaskComplete. On success that method saves the new
 * credentials; on failure it restores or deletes the stored ones.
 */
using MelriLor.FenbeLio.Services;
using MelriLor.Core;
using MelriLor.Core.Storage;
using MelriLor.Notifications;
using MelriLor.FenbeLio;
using MelriLor.FenbeLio.Tasks;
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class TIRPCubedManager : MelriLor.Core.Singleton<TIRPCubedManager>
{
    #region Constants
    /// <summary>
    /// Storage keys. GetStoredUser rebuilds a user only when the type, auth ID and token are all
    /// present. The anon key holds a guid token kept for later merging.
    /// </summary>
    const string c_profileKeyFenbeLioUserType = "PCUB_user_auth_type";
    const string c_profileKeyFenbeLioUserAuthID = "PCUB_user_auth_id";
    const string c_profileKeyFenbeLioUserToken = "PCUB_user_auth_token";
    const string c_profileKeyFenbeLioUserID = "PCUB_user_id";
    const string c_profileKeyFenbeLioAnonToken = "PCUB_user_anon_token";
    const string c_profileKeyDeviceRegisteredForPush = "DEV_push_registered";
    #endregion

    #region Fields
    [SerializeField]
    private MelriLor.FenbeLio.ConnectionConfig m_connectionConfigProduction;

    [SerializeField]
    private MelriLor.FenbeLio.ConnectionConfig m_connectionConfigTest;

    /// <summary>
    /// Upper bound, in real seconds, on one polling round of WaitForFenbeLioConnection.
    /// </summary>
    [SerializeField]
    private int m_secondsBetweenOnlineCheck;

    /// <summary>
    /// Number of polling rounds. Zero or less makes the coroutine end without checking readiness.
    /// </summary>
    [SerializeField]
    private int m_numOnlineCheckAttempts;
    #endregion

    #region Events
    /// <summary>
    /// Raised only with false, when a login is refused because the backend is not ready. Successful
    /// logins do not raise it.
    /// </summary>
    public Action<bool> OnFenbeLioLoggedIn;
    /// <summary>
    /// Passed to UserAuthTaskWithCallback when a machine is built, so the machine holds the
    /// delegate's value at that moment. Handlers added afterwards reach only later logins.
    /// </summary>
    public Action<bool> OnUserAuthTaskCompleted;
    #endregion

    #region Properties
    public FenbeLioManager FenbeLioManager
    {
        get
        {
            // Looked up on every access. If the component is missing, an error is logged and null
            // is returned.
            MelriLor.FenbeLio.FenbeLioManager fenbeLioManager = GetComponent<FenbeLioManager>();
            if (null == fenbeLioManager)
            {
                Log.Error("Please attach the FenbeLio Manager to this game object");
                return null;
            }

            return fenbeLioManager;
        }
    }

    public RemoteConfigManager RemoteConfigManager
    {
        get
        {
            return m_remoteConfigManager;
        }
    }

    /// <summary>
    /// Zero until Start reads a stored ID or a successful login writes one.
    /// </summary>
    public long FenbeLioID { get; private set; }
    #endregion

    #region Members
    private ServerTaskMachine m_currentMachine;
    private RemoteConfigManager m_remoteConfigManager;
    #endregion

    #region Virtuals
    private void Awake()
    {
        // Created in Awake so it exists before Start or any login runs.
        m_remoteConfigManager = new RemoteConfigManager(this);
    }

    //================================================================================
    /// <summary>
    /// Connect to FenbeLio server
    /// </summary>
    public void Connect()
    {
        // Always uses the production configuration.
        FenbeLioManager.Connect(m_connectionConfigProduction);
    }

    //================================================================================
    /// <summary>
    /// Starts FenbeLio
    /// </summary>
    public void Start()
    {
        // Push Notifications
        PushNotifications pushNotifications = PushNotifications.Instance;
        // Because && binds tighter than ||, the device registers when the stored flag is true, and
        // on iPhone it registers whatever the flag says.
        bool registerForPush = false;

        // Register for push notifications if already has a device token.
        if (KeyValueStorage.TryGetValue<bool>(c_profileKeyDeviceRegisteredForPush, out registerForPush) && registerForPush != false || UnityEngine.Application.platform == RuntimePlatform.IPhonePlayer) 
        {
            pushNotifications.RegisterDevice();
        }

        // Reset first, so a missing key leaves the ID at zero instead of an earlier value.
        FenbeLioID = 0;

        long fenbelioID = 0;
        if (KeyValueStorage.TryGetValue<long>(c_profileKeyFenbeLioUserID, out fenbelioID))
        {
            FenbeLioID = fenbelioID;
        }
    }

    /// <summary>
    /// Gives up silently after m_numOnlineCheckAttempts rounds; callers must check
    /// FenbeLioManager.IsReady afterwards, since nothing is returned.
    /// </summary>
    public IEnumerator WaitForFenbeLioConnection()
    {
        // Starting while offline adds one second before polling begins.
        if (NetworkState.CurrentState == NetworkState.Status.Offline)
        {
            yield return new WaitForSeconds(1.0f);
        }

        int numConnectionAttempts = 0;
        while (numConnectionAttempts < m_numOnlineCheckAttempts)
        {
            if (null != CoreObjectManager.ServerConnection && FenbeLioManager.IsReady)
            {
                break;
            }

            // Uses realtimeSinceStartup, so the wait ignores timeScale. With 5 rounds of 2
            // seconds, an online wait lasts about 10 seconds at most.
            float endTime = Time.realtimeSinceStartup + m_secondsBetweenOnlineCheck;
            // An offline round yields a single frame, so offline rounds use up the attempt count
            // within a few frames.
            if (NetworkState.CurrentState == NetworkState.Status.Offline)
            {
                //when the network is down, CoreObjectManager.ServerConnection is null.
                yield return new WaitForEndOfFrame();
            }
            else
            {
                // Ends early once the connection exists and the manager is ready. The check at the
                // top of the next round then breaks out of the loop.
                yield return new WaitUntil(() => (null != CoreObjectManager.ServerConnection && FenbeLioManager.IsReady) || Time.realtimeSinceStartup >= endTime);
            }
            numConnectionAttempts++;
        }        
    }

    public void LoginToFenbeLio(Action<bool> connectionSuccessfulCallback)
    {
        // The not-ready case reports failure to both the callback and OnFenbeLioLoggedIn; the
        // already-running case returns without calling back at all.
        if (!FenbeLioManager.IsReady)
        {
            OnFenbeLioLoggedInEvent(false, connectionSuccessfulCallback);
            return;
        }
        if (null != m_currentMachine)
        {
            return;
        }

        // Sets the language header on the shared connection before the machine starts, so it is
        // already in place for the login requests.
        CoreObjectManager.ServerConnection.SetLanguageAcceptHeader(SystemLanguageHeaderMappings.GetHeaderStringFromSystemLanguage(UnityEngine.Application.systemLanguage));
        User user = GetStoredUser();
        // Stays null when stored credentials are incomplete, so the machine starts without a user
        // entry.
        Dictionary<string, object> dict = null;
        if (user != null)
        {
            dict = new Dictionary<string, object>()
            {
                { "user",user }
            };
        }

        // Assigned before Begin, so any later call made while this login runs hits the busy guard.
        m_currentMachine = CreateAutoLogin(OnUserAuthTaskCompleted);
        m_currentMachine.Begin(delegate(ServerTaskMachine taskMachine)
        {
            // Passing false means a failed auto-login never starts another login from
            // OnLoginTaskComplete.
            this.OnLoginTaskComplete(taskMachine, false);
            // Runs after OnLoginTaskComplete has written or restored the stored credentials.
            if (null != connectionSuccessfulCallback)
            {
                connectionSuccessfulCallback(taskMachine.TaskResult == ServerTaskMachine.Result.Success);
            }
        }, dict, true);
    }

    private void OnLoginTaskComplete(ServerTaskMachine loginMachine, bool reLoginAsAnonymousUser)
    {
        // Cleared first, so the LoginToFenbeLio call further down is not stopped by its own busy
        // guard.
        m_currentMachine = null;
        if (loginMachine.TaskResult == ServerTaskMachine.Result.Success)
        {
            //store this users credentials to reference next time they open the app
            WriteUserCredentials(CoreObjectManager.ServiceManager.GetService<UserService>().CurrentUser);
        }
        else
        {
            // On failure, the stored user is rebuilt and its credentials are rewritten from a guid
            // service or the stored anon token. If neither is available, the credentials are
            // removed.
            User user = GetStoredUser();
            if (user != null)
            {
                // If they have another guid auth service use that.
                UserAuthService guidAuth = user.AllAuthServices.Find(uas => uas.Type == "guid");
                if (guidAuth != null)
                {
                    // grab the stored token for this device.
                    WriteUserCredentials(guidAuth.Type, guidAuth.ID, guidAuth.Token, user.FenbeLioID);
                }
                else
                {
                    // Reached when the stored user has no guid service. An empty or missing anon
                    // token leaves nothing to fall back on, so all four credential keys are
                    // deleted and the next run starts with no stored user.
                    string deviceToken = (string)KeyValueStorage.GetValue(c_profileKeyFenbeLioAnonToken, string.Empty);
                    if (string.IsNullOrEmpty(deviceToken))
                    {
                        KeyValueStorage.Remove(c_profileKeyFenbeLioUserType);
                        KeyValueStorage.Remove(c_profileKeyFenbeLioUserAuthID);
                        KeyValueStorage.Remove(c_profileKeyFenbeLioUserToken);
                        KeyValueStorage.Remove(c_profileKeyFenbeLioUserID);
                    }
                    else
                    {
                        // Fall back to using the deviceToken
                        WriteUserCredentials("guid", deviceToken, deviceToken, user.FenbeLioID);
                    }
                }
            }

            // Only the Facebook path passes true. The auto-login started below passes false, so
            // this retry cannot trigger another one.
            if (reLoginAsAnonymousUser)
            {
                if (null != FenbeLioManager && null != FenbeLioManager.GetService<UserService>())
                {
                    User currentUser = FenbeLioManager.GetService<UserService>().CurrentUser;
                    // Off the back of a failed login but we are actually logged in as anon
                    if (currentUser.IsAuthenticated && currentUser.IsAnonymous)
                    {
                        // Keeps the open anonymous session by storing its credentials instead of
                        // logging in again.
                        WriteUserCredentials(currentUser);
                        KeyValueStorage.Flush();
                        return;
                    }
                    else
                    {
                        // Otherwise the session is closed before an auto-login from whatever
                        // credentials remain in storage.
                        FenbeLioManager.GetService<UserService>().Logout();
                    }
                }

                // With a null callback, this retry reports a result only through
                // OnFenbeLioLoggedIn, and only when the backend is not ready.
                LoginToFenbeLio(null);
            }

            // Save anything we merged together.
            KeyValueStorage.Flush();
        }
    }

    /// <summary>
    /// Unlike LoginToFenbeLio, an already running machine is checked before readiness, so a busy call
    /// returns with no callback even when not ready.
    /// </summary>
    public void LoginToFenbeLioWithFacebook(System.Action<bool> connectionSuccessfulCallback)
    {
        if (null != m_currentMachine)
        {
            return;
        }

        if (!FenbeLioManager.IsReady)
        {
            OnFenbeLioLoggedInEvent(false, connectionSuccessfulCallback);
            return;
        }

        // Uses OnUserAuthTaskCompleted like the auto-login machine, but starts with a service
        // entry naming facebook instead of a stored user.
        m_currentMachine = CreateSignInWith(OnUserAuthTaskCompleted);
        m_currentMachine.Begin(
            delegate (ServerTaskMachine taskMachine)
            {
                // True lets a failed Facebook sign-in keep an open anonymous session, or else fall
                // back to auto-login.
                this.OnLoginTaskComplete(taskMachine, true);
                if (null != connectionSuccessfulCallback)
                {
                    connectionSuccessfulCallback(taskMachine.TaskResult == ServerTaskMachine.Result.Success);
                }
            }, new Dictionary<string, object>() { { "service", "facebook" } }, true);
    }

    /// <summary>
    /// Sends the same result to the one-off callback first and then to the event subscribers.
    /// </summary>
    private void OnFenbeLioLoggedInEvent(bool success, Action<bool> connectionSuccessfulCallback)
    {
        if (null != connectionSuccessfulCallback)
        {
            connectionSuccessfulCallback(success);
        }

        if (null != OnFenbeLioLoggedIn)
        {
            OnFenbeLioLoggedIn(success);
        }
    }

    public void RegisterForPushNotifications()
    {
        PushNotifications pushNotifications = PushNotifications.Instance;
        pushNotifications.RegisterDevice();
        // Saves the opt-in, so later Start calls register the device again on any platform.
        KeyValueStorage.SetValue(c_profileKeyDeviceRegisteredForPush, true);
    }
    #endregion

    #region Internal methods
    private User GetStoredUser()
    {
        User user = null;

        // If we have generated a uuid before, then use the existing one otherwise generate a new one.
        if (KeyValueStorage.Contains(c_profileKeyFenbeLioUserType)
            && KeyValueStorage.Contains(c_profileKeyFenbeLioUserToken)
            && KeyValueStorage.Contains(c_profileKeyFenbeLioUserAuthID))
        {
            // Each value is read with an empty-string default, but the Contains checks above mean
            // the stored values are what is actually used.
            user = new User((string)KeyValueStorage.GetValue(c_profileKeyFenbeLioUserType, string.Empty),
                                (string)KeyValueStorage.GetValue(c_profileKeyFenbeLioUserAuthID, string.Empty),
                                (string)KeyValueStorage.GetValue(c_profileKeyFenbeLioUserToken, string.Empty));

            // Keep our stored anon token on the user so we can re merge later.
            if (!user.IsAnonymous)
            {
                UserAuthService guidAuth = user.AllAuthServices.Find(uas => uas.Type == "guid");
                if (guidAuth != null)
                {
                    // Attaches the anon token saved by WriteUserCredentials as an extra guid
                    // service, next to the guid service already found. If that key is missing, the
                    // ID and token are empty strings.
                    string deviceToken = (string)KeyValueStorage.GetValue(c_profileKeyFenbeLioAnonToken, string.Empty);
                    user.AllAuthServices.Add(new UserAuthService()
                    {
                        ID = deviceToken,
                        Type = "guid",
                        Token = deviceToken
                    });
                }
            }

            LogUserInfo(user);
        }
        return user;
    }

    private void WriteUserCredentials(User user)
    {
        // A null user writes nothing; the method only flushes storage.
        UserAuthService authService = null != user ? user.PrimaryAuthService : null;
        if (null != user)
        {
            // The primary auth service supplies the stored type, ID and token. The FenbeLio ID is
            // also copied into the property.
            WriteUserCredentials(authService.Type, authService.ID, authService.Token, user.FenbeLioID);
            FenbeLioID = user.FenbeLioID;

            // If we are not anonymous store our anon token locally to allow merging later.
            if (!user.IsAnonymous)
            {
                UserAuthService guidAuth = user.AllAuthServices.Find(uas => uas.Type == "guid");
                if (guidAuth != null)
                {
                    KeyValueStorage.SetValue(c_profileKeyFenbeLioAnonToken, guidAuth.Token);
                }
            }

            LogUserInfo(user);
        }
        // Flushes even for a null user, so pending writes from earlier calls are also saved.
        KeyValueStorage.Flush();
    }

    /// <summary>
    /// Writes all four keys but neither flushes nor updates FenbeLioID. Callers flush afterwards,
    /// as the failure path of OnLoginTaskComplete does.
    /// </summary>
    private void WriteUserCredentials(string type, string id, string token, long fenbelioID)
    {
        KeyValueStorage.SetValue(c_profileKeyFenbeLioUserType, type);
        KeyValueStorage.SetValue(c_profileKeyFenbeLioUserAuthID, id);
        KeyValueStorage.SetValue(c_profileKeyFenbeLioUserToken, token);
        KeyValueStorage.SetValue(c_profileKeyFenbeLioUserID, fenbelioID);
    }

    private void LogUserInfo(User user)
    {
        if (null == user)
        {
            return;
        }

        string toLog = string.Format("FB:FenbeLio | LoggedIn as - Alias:{0}, PrimAuthType:{1}, IsAnon:{2}, IsAuth:{3}, FenbeLioID: {4}", user.Alias, user.PrimaryAuthService.Type, user.IsAnonymous.ToString(), user.IsAuthenticated.ToString(), user.FenbeLioID.ToString());

        Log.Debug(toLog);
    }
    #endregion

    #region Authentication Tasks

    /// <summary>
    /// Registers five tasks, then links them in a chain. The auto-login user lookup leads to the
    /// login attempt. The attempt links through its third argument to the token-failure check. That
    /// check leads to the auth task carrying the given callback, and the auth task leads to a
    /// second login attempt.
    /// </summary>
    private static ServerTaskMachine CreateAutoLogin(Action<bool> onUserAuthFinishedCallback)
    {
        ServerTaskMachine autoLoginMachine = new ServerTaskMachine();
        UserGetUserForAutoLoginTask getUserForAutoLoginTask = new UserGetUserForAutoLoginTask();
        UserLoginTask loginAttemptTask = new UserLoginTask();
        UserLoginCheckTokenFailureTask checkLoginFailureTask = new UserLoginCheckTokenFailureTask();
        MelriLor.FenbeLio.Tasks.UserAuthTask userAuthTask = new UserAuthTaskWithCallback(onUserAuthFinishedCallback);
        UserLoginTask loginWhitenewAnon = new UserLoginTask();

        autoLoginMachine.AddServerTasks(new ServerTask[] { getUserForAutoLoginTask, userAuthTask, loginAttemptTask, checkLoginFailureTask, loginWhitenewAnon });
        autoLoginMachine.LinkServerTask(getUserForAutoLoginTask, loginAttemptTask);
        autoLoginMachine.LinkServerTask(loginAttemptTask, null, checkLoginFailureTask);
        autoLoginMachine.LinkServerTask(checkLoginFailureTask, userAuthTask);
        autoLoginMachine.LinkServerTask(userAuthTask, loginWhitenewAnon);

        return autoLoginMachine;
    }

    /// <summary>
    /// Links the Facebook chain the same way. The auth task leads to a login attempt, whose
    /// third-argument link goes to the anonymous-session check. That check links both the upgrade
    /// task and the create-user task, and the create-user task leads to a retry login.
    /// </summary>
    private static ServerTaskMachine CreateSignInWith(Action<bool> onUserAuthFinishedCallback)
    {
        ServerTaskMachine signInWithMachine = new ServerTaskMachine();
        MelriLor.FenbeLio.Tasks.UserAuthTask userAuthTask = new UserAuthTaskWithCallback(onUserAuthFinishedCallback);
        UserLoginTask loginAttemptTask = new UserLoginTask();
        UserIsAnonymousUserLoggedIn currentLoggedInUserIsAnonymous = new UserIsAnonymousUserLoggedIn();
        UserUpgradeUserTask upgradeUserTask = new UserUpgradeUserTask();
        UserLoginCreateAuthenticatedUserTask createNewUserTask = new UserLoginCreateAuthenticatedUserTask();
        UserLoginTask retryLoginWithoutAnon = new UserLoginTask();

        signInWithMachine.AddServerTasks(new ServerTask[] { userAuthTask, loginAttemptTask, currentLoggedInUserIsAnonymous, upgradeUserTask, createNewUserTask, retryLoginWithoutAnon});
        signInWithMachine.LinkServerTask(userAuthTask, loginAttemptTask);
        signInWithMachine.LinkServerTask(loginAttemptTask, null, currentLoggedInUserIsAnonymous);
        signInWithMachine.LinkServerTask(currentLoggedInUserIsAnonymous, upgradeUserTask, createNewUserTask);
        signInWithMachine.LinkServerTask(createNewUserTask, retryLoginWithoutAnon);

        return signInWithMachine;
    }
    #endregion
}

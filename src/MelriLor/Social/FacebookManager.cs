/*
 * Drives the Unity Facebook SDK through a small state machine and a queue of request objects.
 * Callers add FacebookRequest objects through Initialise, Login, API, Feed and similar methods.
 * Each frame, Update either ticks the current state or carries out the transition it asked for.
 * The states initialise the SDK, log in, fetch the user's profile, then start queued requests, and
 * they fail pending work on errors. All states share the owner's m_activeRequests list, and the
 * base state removes completed entries from it. SDK callbacks set Next, and the request subclasses
 * wrap single SDK calls and turn error codes into FacebookRequestError values.
 */
using MelriLor.Core;
using System.Collections.Generic;
using UnityEngine;

namespace MelriLor.Social
{
	#region FacebookManager
	public class FacebookManager:MonoBehaviour
	{
		#region Inspector members
		[SerializeField] private bool m_initOnStart;
		[SerializeField] private bool m_debugLogging;
		[SerializeField] private string m_requiredPermissions = string.Empty;
		#endregion

		// Singleton instance of FacebookManager
		private static FacebookManager s_instance;

		// Delegate Events
		public event System.Action 		LoggedIn;
		public event System.Action		LoginFailed;
		public event System.Action<string>	LoginInvalidated;

		#region StateMachine

		/// <summary>
		/// This predicate is shared by every state's base Update to drop requests whose IsComplete
		/// is set.
		/// </summary>
		private static System.Predicate<FacebookRequest> s_isDonePred = new System.Predicate<FacebookRequest>((FacebookRequest fbr) => fbr.IsComplete);

		//Statemachine for FacebookSDK callbacks
		private StateBase				m_currentState;

		private abstract class StateBase
		{
			/// <summary>
			/// A non-null value asks for a transition, and FacebookManager.Update performs it by
			/// calling Exit, switching states and calling Enter. SDK callbacks often set it between
			/// frames.
			/// </summary>
			public StateBase Next{ get; protected set; }

			protected FacebookManager m_owner;

			public StateBase( FacebookManager owner )
			{
				m_owner = owner;
			}

			public virtual void Enter()
			{
				// This clears any target left over from the previous visit, which would otherwise
				// bounce straight back out of the reused state instance.
				Next = null;
				if( m_owner.m_debugLogging )
					Log.Debug( "FBStateMachine, Entering: " + this.GetType().ToString() );
			}

			public virtual void Exit()
			{}

			public virtual void Update()
			{
				// This runs after a derived state's logic when that state calls base.Update, so
				// requests completed this frame are gone before the next frame.
				m_owner.m_activeRequests.RemoveAll( s_isDonePred );
			}
		}
			
		private StatePreInit				m_statePreInit;
		private class StatePreInit: StateBase
		{
			public StatePreInit( FacebookManager mgr ):base(mgr)
			{}

			/// <summary>
			/// If the SDK was already initialised elsewhere, the state skips init and goes to the
			/// not-logged-in state. Otherwise it waits, doing nothing, until an Init or Login
			/// request is queued.
			/// </summary>
			public override void Update()
			{
				base.Update();
				if( Facebook.Unity.FB.IsInitialized )
				{
					Next = NextAlreadyInitialised;
					Facebook.Unity.FB.ActivateApp();
				}
				// The Next == null check gives the already-initialised branch priority when both
				// conditions hold.
				if( m_owner.m_activeRequests.Exists( s_findInitPred ) && Next == null )
					Next = NextNotInitialised;
			}
			public StateBase 					NextAlreadyInitialised{ get; set; }
			public StateBase 					NextNotInitialised{ get; set; }

			//Local lambda
			private static System.Predicate<FacebookRequest> s_findInitPred = new System.Predicate<FacebookRequest>((FacebookRequest fbr) => (fbr.Type == FacebookRequest.RequestType.Init || fbr.Type == FacebookRequest.RequestType.Login));
		}

		private StateDoInit					m_stateDoInit;
		private class StateDoInit: StateBase
		{
			public StateDoInit( FacebookManager mgr ):base(mgr)
			{}

			public override void Enter()
			{
				base.Enter();
				// OnInitComplete picks the next state from the SDK's login status. A token
				// restored by Init goes straight to the user-data fetch, skipping the login
				// dialog.
				Facebook.Unity.FB.Init( OnInitComplete, m_owner.OnHideUnity );
			}

			/// <summary>
			/// Init requests are completed with no result, so they are not marked errored and their
			/// callbacks run. Login requests stay queued for the login states to settle.
			/// </summary>
			public override void Exit()
			{
				base.Exit();
				//Clean up any Init type requests left behind
				for( int i=0;i<m_owner.m_activeRequests.Count;++i )
				{
					FacebookRequest fbr = m_owner.m_activeRequests[i];
					if( fbr.Type == FacebookRequest.RequestType.Init )
						fbr.Complete();
				}
			}

			void OnInitComplete()
			{
				Facebook.Unity.FB.ActivateApp();
				if( Facebook.Unity.FB.IsLoggedIn )
					Next = NextLoggedIn;
				else
					Next = NextNotLoggedIn;
			}

			public StateBase 					NextLoggedIn{ get; set; }
			public StateBase 					NextNotLoggedIn{ get; set; }
		}

		private StateInitialisedNotLoggedIn		m_stateInitialised;
		private class StateInitialisedNotLoggedIn: StateBase
		{
			public StateInitialisedNotLoggedIn( FacebookManager mgr ):base(mgr)
			{}

			public override void Update()
			{
				base.Update();
				if( m_owner.m_activeRequests.Exists( s_findLoginPred ) && Next == null )
					Next = NextDoLogin;
			}

			public StateBase 					NextDoLogin{ get; set; }

			//Local lambda
			private static System.Predicate<FacebookRequest> s_findLoginPred = new System.Predicate<FacebookRequest>((FacebookRequest fbr) => fbr.Type == FacebookRequest.RequestType.Login);
		}

		private StateDoLogin					m_stateDoLogin;
		private class StateDoLogin: StateBase
		{
			public StateDoLogin( FacebookManager mgr ):base(mgr)
			{}

			public override void Enter()
			{
				base.Enter();
				// The comma-separated inspector setting becomes the permission list without
				// trimming, so "email,public_profile" yields two entries.
				var perms = new List<string>(m_owner.m_requiredPermissions.Split(','));
				Facebook.Unity.FB.LogInWithReadPermissions( perms, OnLoggedIn );
			}

			public override void Exit()
			{
				base.Exit();
				// The request is only settled here on failure. On success the Login requests stay
				// queued until StateLoggedIn.Enter completes them after the profile fetch.
				if( Next == NextFailed )
				{
					//Clean up any Login type requests left behind
					for( int i = 0; i <m_owner.m_activeRequests.Count;++i )
					{
						FacebookRequest fbr = m_owner.m_activeRequests[i];
						if( fbr.Type == FacebookRequest.RequestType.Login )
							fbr.Complete( m_result );
					}
					if( m_owner.LoginFailed != null )
						m_owner.LoginFailed();
				}
			}

			/// <summary>
			/// The outcome is decided by FB.IsLoggedIn, not by the result's contents. The result is
			/// kept so Exit can hand it to failed Login requests.
			/// </summary>
			void OnLoggedIn( Facebook.Unity.IResult result )
			{
				m_result = result;
				if( Facebook.Unity.FB.IsLoggedIn )
					Next = NextLoggedIn;
				else
					Next = NextFailed;
			}
			private Facebook.Unity.IResult m_result;

			public StateBase 					NextLoggedIn{ get; set; }
			public StateBase 					NextFailed{ get; set; }

		}

		private void OnHideUnity( bool hiding )
		{
		}

		private const string c_getCoreDataQuery = "/v2.0/me?fields=id,name,picture,permissions";
		private const string c_checkAuthDataQuery = "/v2.0/me?fields=id";
		private StateConnectGetUserData			m_stateGetData;
		private StateConnectGetUserData			m_stateCheckToken;
		/// <summary>
		/// Two instances are used. The full-query one runs after login and stores id, name, picture
		/// URL and permissions. The id-only one (doFullDataQuery false) just checks that the token
		/// still works after a bad request, and only chooses the next state.
		/// </summary>
		private class StateConnectGetUserData: StateBase
		{
			private Facebook.Unity.IResult m_result;
			private bool m_doFullQuery = true;

			public StateConnectGetUserData( FacebookManager mgr ):base(mgr)
			{}
			public StateConnectGetUserData( FacebookManager mgr, bool doFullDataQuery ):base(mgr)
			{
				m_doFullQuery = doFullDataQuery;
			}

			public override void Enter()
			{
				base.Enter();
				// The reset comes after base.Enter and before the SDK call, so even if the
				// callback runs during FB.API, the Next and m_result it sets are not overwritten.
				m_result = null;
				Facebook.Unity.FB.API( m_doFullQuery ? c_getCoreDataQuery : c_checkAuthDataQuery, 
					Facebook.Unity.HttpMethod.GET, OnReceivedUserData );
			}

			public override void Exit()
			{
				base.Exit();
				if( Next == NextFailed )
				{
					for( int i=0;i<m_owner.m_activeRequests.Count;++i )
					{
						FacebookRequest fbr = m_owner.m_activeRequests[i];
						if( fbr.Type == FacebookRequest.RequestType.Login )
							fbr.Complete( m_result );
					}
				}
			}
			void OnReceivedUserData( Facebook.Unity.IResult result )
			{
				// Any non-empty Error fails the state. A missing "id" without an error still
				// counts as success, just without user data being stored.
				if( !string.IsNullOrEmpty( result.Error ) )
					Next = NextFailed;
				else
				{
					var userData = JSON.Deserialise( result.RawResult ) as System.Collections.Generic.IDictionary<string,object>;
					object name, id;
					if( userData.TryGetValue( "id", out id ) && m_doFullQuery )
					{
						userData.TryGetValue( "name", out name );
						List<string> granted = null, declined = null;
						object permsNode;
						if( userData.TryGetValue( "permissions", out permsNode ) )
							FacebookHelpers.ParsePermissions( permsNode as System.Collections.Generic.IDictionary<string,object>, ref granted, ref declined );
						// The picture URL sits three levels deep (picture, data, url). The as-cast
						// turns a non-string or missing value into null.
						object picURLval = FacebookHelpers.GetMemberFromSubTree( userData, new string[] { "picture", "data", "url" } );
						m_owner.SetupUserData( (string)id, (string)name, picURLval as string, granted, declined );
					}
					Next = NextGotUserData;

				}
				// This is stored in both branches so Exit can pass the response to Login requests
				// if the state failed.
				m_result = result;
			}

			public StateBase 					NextGotUserData{ get; set; }
			public StateBase 					NextFailed{ get; set; }
		}

		private StateLoggedIn					m_stateLoggedIn;
		private class StateLoggedIn: StateBase
		{
			public StateLoggedIn( FacebookManager mgr ):base(mgr)
			{}

			public override void Enter()
			{
				// Login requests are completed with no result, so their callbacks see success
				// before the LoggedIn event fires.
				base.Enter();
				//Clean up any Login type requests left behind
				for( int i = 0; i < m_owner.m_activeRequests.Count; ++i )
				{
					FacebookRequest fbr = m_owner.m_activeRequests[i];
					if( fbr.Type == FacebookRequest.RequestType.Login )
						fbr.Complete();
				}
				if( m_owner.LoggedIn != null )
					m_owner.LoggedIn();

			}

			public override void Update()
			{
				// Each request is started exactly once, guarded by HasStarted. Requests queued
				// while in another state wait here until login succeeds.
				for( int i = 0; i < m_owner.m_activeRequests.Count; ++i )
				{
					if( !m_owner.m_activeRequests[i].HasStarted )
						m_owner.m_activeRequests[i].Begin();
					if( m_owner.m_activeRequests[i].IsErrored )
					{
						// Complete maps any result that has an Error to code 400, so an error on
						// any call, such as a failed Graph call, comes out as BadRequest and sends
						// the machine to the token check.
						if( m_owner.m_activeRequests[i].RequestError == FacebookRequestError.BadRequest )
							Next = NextStateBadRequest;
					}
				}

				// Pruning runs after the loop, so an errored request is removed in the same frame
				// and cannot trigger the check twice.
				base.Update();
			}

			public StateBase 					NextStateBadRequest{ get; set; }
		}

		private StateError						m_stateGenericError;
		private StateError						m_stateLoggedInAuthError;
		private class StateError: StateBase
		{
			private bool m_notifyAuthError;

			public StateError( FacebookManager mgr ):base(mgr)
			{
				m_notifyAuthError = false;
			}

			public StateError( FacebookManager mgr, bool notifyAuthError ):base(mgr)
			{
				m_notifyAuthError = notifyAuthError;
			}

			public override void Enter()
			{
				base.Enter();
				// Only the auth-error instance reports the old token string to LoginInvalidated
				// subscribers and logs out of the SDK.
				if( m_notifyAuthError )
				{
					if( m_owner.LoginInvalidated != null )
						m_owner.LoginInvalidated( Facebook.Unity.AccessToken.CurrentAccessToken.TokenString );
					Facebook.Unity.FB.LogOut();
				}

				for( int i = 0; i < m_owner.m_activeRequests.Count; ++i )
				{
					// Every request still pending, started or not, is failed so its callback runs,
					// which empties the queue on the next prune.
					if( !m_owner.m_activeRequests[i].IsComplete )
						m_owner.m_activeRequests[i].CompleteAsFailure();
				}

				// Because this is set inside Enter, Update's transition loop passes straight
				// through to the not-logged-in state in the same frame.
				Next = NextAfterError;
			}

			public StateBase 					NextAfterError{ get; set; }
		}
		#endregion StateMachine

		//Local data
		private List<string>					m_grantedPermissions = new List<string>();
		/// <summary>
		/// This returns the live list. SetPermissions swaps in a new instance, so a reference taken
		/// earlier keeps the old contents.
		/// </summary>
		public List<string>						UserGrantedPermissions{ get { return m_grantedPermissions; } }
		private List<string>					m_declinedPermissions = new List<string>();
		public List<string>						UserDeclinedPermissions{ get { return m_declinedPermissions; } }

		//Managed requests
		private List<FacebookRequest>			m_activeRequests = new List<FacebookRequest>();

		private List<FacebookFriend>			m_friends = new List<FacebookFriend>();
		public List<FacebookFriend>				Friends{ get { return m_friends; } }

		/// <summary>
		/// Lazily finds an existing component in the scene, or creates a GameObject to host one.
		/// The result is marked DontDestroyOnLoad so it survives scene loads.
		/// </summary>
		public static FacebookManager			Instance
		{
			get {
				if(  s_instance == null )
				{
					s_instance = GameObject.FindObjectOfType<FacebookManager>();
					if( s_instance == null )
					{
						GameObject go = new GameObject( "Facebook Manager" );
						s_instance = go.AddComponent<FacebookManager>();
					}
					DontDestroyOnLoad( s_instance.gameObject );
				}
				return s_instance;
			}
		}

		public string							UserFBID{get;private set;}
		public string							UserName{get;private set;}
		public string							UserPicture{get;private set;}

		/// <summary>
		/// This is also true during the id-only token check, so API calls are still accepted and
		/// queued while the token is being re-verified.
		/// </summary>
		public bool								IsLoggedIn { get { return m_currentState == m_stateLoggedIn || m_currentState == m_stateCheckToken; } }

		public void								OnEnable()
		{
			// The null check makes the state graph get built and wired only once, so re-enabling
			// the component keeps the current state and the queue.
			if( m_statePreInit == null )
			{
				//New up the FSM instances
				m_statePreInit = new StatePreInit( this );
				m_stateDoInit = new StateDoInit( this );
				m_stateInitialised = new StateInitialisedNotLoggedIn( this );
				m_stateDoLogin = new StateDoLogin( this );
				m_stateGetData = new StateConnectGetUserData( this );
				m_stateLoggedIn = new StateLoggedIn( this );
				m_stateGenericError = new StateError( this );
				m_stateCheckToken = new StateConnectGetUserData( this, false );
				m_stateLoggedInAuthError = new StateError( this, true );

				//Wire em up
				//StatePreInit
				m_statePreInit.NextAlreadyInitialised = m_stateInitialised;
				m_statePreInit.NextNotInitialised = m_stateDoInit;
				//StateDoInit
				m_stateDoInit.NextLoggedIn = m_stateGetData;
				m_stateDoInit.NextNotLoggedIn = m_stateInitialised;

				m_stateInitialised.NextDoLogin = m_stateDoLogin;
				m_stateDoLogin.NextLoggedIn = m_stateGetData;
				m_stateDoLogin.NextFailed = m_stateGenericError;

				m_stateGetData.NextGotUserData = m_stateLoggedIn;
				m_stateGetData.NextFailed = m_stateGenericError;
				m_stateGenericError.NextAfterError = m_stateInitialised;

				m_stateLoggedIn.NextStateBadRequest = m_stateCheckToken;
				m_stateCheckToken.NextGotUserData = m_stateLoggedIn;
				m_stateCheckToken.NextFailed = m_stateLoggedInAuthError;
				m_stateLoggedInAuthError.NextAfterError = m_stateInitialised;

				m_currentState = m_statePreInit;
				m_currentState.Enter();
			}

			// This queues an Init request only while still in PreInit, which StatePreInit then
			// picks up on its next Update.
			if( m_initOnStart && m_currentState == m_statePreInit )
				Initialise( null );
		}

		public void Update()
		{
			// The current state only ticks when no transition is pending. The loop then follows
			// chained transitions, so a state whose Enter sets Next, like StateError, is passed
			// through at once.
			if( m_currentState.Next == null )
				m_currentState.Update();
			while( m_currentState.Next != null )
			{
				m_currentState.Exit();
				m_currentState = m_currentState.Next;
				m_currentState.Enter();
			}
		}

		public void Initialise( System.Action<FacebookRequest> onCompleteCallback=null )
		{
			// When the SDK is already initialised, the callback is invoked right away with null. A
			// request is queued either way.
			if( Facebook.Unity.FB.IsInitialized && onCompleteCallback != null )
				onCompleteCallback( null );
			m_activeRequests.Add( new FacebookRequest( FacebookRequest.RequestType.Init, onCompleteCallback ) );
		}

		public void Login( System.Action<FacebookRequest> onCompleteCallback=null )
		{
			// When already logged in, the callback gets null right away. A request is queued
			// either way.
			if( IsLoggedIn && onCompleteCallback != null )
				onCompleteCallback( null );
			m_activeRequests.Add( new FacebookRequest( FacebookRequest.RequestType.Login, onCompleteCallback ) );
		}

		public bool RequestFriends( System.Action<FacebookRequest> onCompleteCallback=null )
		{
			if( !IsLoggedIn )
				return false;
			Dictionary<string, string> fields = new Dictionary<string, string>();
			fields[ "fields" ] = "id,name,picture";
			// The user's callback is wrapped, so the friend list is rebuilt before the caller sees
			// the request.
			m_activeRequests.Add( new FacebookAPIRequest( "/me/friends", Facebook.Unity.HttpMethod.GET, fields, (fbr) => OnFriendDataReturned( fbr, onCompleteCallback ) ) );
			return true;
		}

		public bool RequestPermissions(List<string> permissions, System.Action<FacebookRequest> onCompleteCallback=null)
		{
			if (!IsLoggedIn)
				return false;
			string newPermissionsToRequest = string.Empty;

			// Only permissions not already granted go into the comma-separated string. For
			// example, with {email} granted and {email, user_friends, user_photos} requested, the
			// string is "user_friends,user_photos".
			for( int i=0;i<permissions.Count;++i )
			{
				if( m_grantedPermissions.Contains( permissions[i] ) == false )
				{
					if( string.IsNullOrEmpty( newPermissionsToRequest ) == false )
						newPermissionsToRequest += ",";
					newPermissionsToRequest += permissions[i];
				}
			}

			m_activeRequests.Add( new FacebookPermissionsRequest( newPermissionsToRequest, (fbr) => OnPermissionsFinished( fbr, onCompleteCallback ) ) );
			return true;
		}

		public bool Feed( FacebookFeedConfig config, System.Action<FacebookRequest> onCompleteCallback=null )
		{
			if( !IsLoggedIn )
				return false;
			m_activeRequests.Add( new FacebookFeedRequest( config, onCompleteCallback ) );
			return true;
		}

		public bool API( string endpoint, Facebook.Unity.HttpMethod httpMethod, Dictionary<string, string> formData, System.Action<FacebookRequest> onCompleteCallback=null )
		{
			if( !IsLoggedIn )
				return false;
			m_activeRequests.Add( new FacebookAPIRequest( endpoint, httpMethod, formData, onCompleteCallback ) );
			return true;
		}

		public bool API( string endpoint, Facebook.Unity.HttpMethod httpMethod, WWWForm formData, System.Action<FacebookRequest> onCompleteCallback=null )
		{
			if( !IsLoggedIn )
				return false;
			m_activeRequests.Add( new FacebookAPIRequest( endpoint, httpMethod, formData, onCompleteCallback ) );
			return true;
		}

		public bool AppRequest( FacebookAppRequestConfig config, System.Action<FacebookRequest> onCompleteCallback=null )
		{
			// Besides needing a login, the message is limited to 60 characters and the data to
			// 255, and a false return means nothing was queued.
			if( !IsLoggedIn || config.Message.Length > 60 || config.Data.Length > 255 )
				return false;
			m_activeRequests.Add( new FacebookAppRequest( config, onCompleteCallback ) );
			return true;
		}

		public bool TakeScreenShotAndSendToFacebook( string imageName, string message, Rect? screenRect=null, System.Action onScreenShotTakenCallback=null, System.Action<FacebookRequest> onCompleteCallback=null )
		{
			if( !IsLoggedIn )
				return false;
			// The capture runs as a coroutine, so true only means it was scheduled, not that the
			// upload was queued.
			StartCoroutine( TakeScreenshot( imageName, message, screenRect, onScreenShotTakenCallback, onCompleteCallback ) );
			return true;
		}

		System.Collections.IEnumerator TakeScreenshot( string imageName, string message, Rect? screenRect, System.Action onScreenshotTakenCallback, System.Action<FacebookRequest> onCompleteCallback )
		{
			// ReadPixels needs the frame to finish rendering, so the capture waits for the end of
			// the frame.
			yield return new WaitForEndOfFrame();

			// With no rectangle given, the whole screen is captured, for example 1920x1080 gives a
			// texture of that size.
			Rect r = screenRect == null ? new Rect( 0, 0, Screen.width, Screen.height ) : (Rect)screenRect;
			Texture2D tex = new Texture2D( (int)r.width, (int)r.height, TextureFormat.RGB24, false );
			tex.ReadPixels( r, 0, 0 );
			tex.Apply();

			byte[] imageData = tex.EncodeToPNG();
			// The texture is destroyed once the PNG bytes are taken, since only the encoded data
			// is uploaded.
			Destroy( tex );
			WWWForm formData = new WWWForm();
			formData.AddBinaryData("image", imageData, imageName);
			formData.AddField("message", message);

			// API checks IsLoggedIn again, and its return value is ignored here. The screenshot
			// callback below runs whatever the outcome.
			API("/me/photos", Facebook.Unity.HttpMethod.POST, formData, onCompleteCallback);
			if(onScreenshotTakenCallback != null)
				onScreenshotTakenCallback();
		}

		void OnFriendDataReturned( FacebookRequest request, System.Action<FacebookRequest> onCompleteCallback ) 
		{
			// The friend list is replaced only on a successful response that has a "data" list.
			// Entries that CreateFromDictionary rejects with null are skipped. The caller's
			// callback runs in every case.
			if( request.Result != null && string.IsNullOrEmpty( request.Result.Error ) )
			{
				var friendsData = JSON.Deserialise( request.Result.RawResult ) as System.Collections.Generic.IDictionary<string,object>;
				object dataObj;
				if( friendsData.TryGetValue("data", out dataObj) && dataObj is System.Collections.Generic.IList<object>)
				{
					System.Collections.Generic.IList<object> frlist = dataObj as System.Collections.Generic.IList<object>;
					m_friends.Clear();
					for( int i=0;i<frlist.Count;++i )
					{
						var frDict = frlist[i] as System.Collections.Generic.IDictionary<string,object>;
						var friend = FacebookFriend.CreateFromDictionary( frDict );
						if( friend != null )
							m_friends.Add( friend );
					}
				}
			}

			if( onCompleteCallback != null )
				onCompleteCallback( request );
		}

		void OnPermissionsFinished( FacebookRequest result, System.Action<FacebookRequest> onCompleteCallback )
		{
			// The stored permissions change only if the response parses and ParsePermissions
			// reports success. The caller's callback always runs afterwards.
			if( result.Result != null && string.IsNullOrEmpty( result.Result.Error ) )
			{
				var res = JSON.Deserialise( result.Result.RawResult ) as System.Collections.Generic.IDictionary<string, object>;

				if (res != null)
				{
					List<string> granted = null, declined = null;
					if( FacebookHelpers.ParsePermissions( res, ref granted, ref declined ) )
						SetPermissions(granted, declined);
				}
			}

			if( onCompleteCallback != null )
				onCompleteCallback( result );
		}

		void SetupUserData( string id, string userName, string pictureURL, List<string> permissionsGranted, List<string> permissionsDeclined )
		{
			UserFBID = id;
			UserName = userName;
			UserPicture = pictureURL;
			SetPermissions(permissionsGranted, permissionsDeclined);
		}

		private void SetPermissions(List<string> permissionsGranted, List<string> permissionsDeclined)
		{
			// The lists are stored by reference, replacing the previous instances rather than
			// copying into them.
			m_grantedPermissions = permissionsGranted;
			m_declinedPermissions = permissionsDeclined;
		}
	}
	#endregion FacebookManager

	#region FacebookHelpers
	public class FacebookRequest
	{
		public enum RequestType
		{
			Init,
			Login,
			Graph,
			Feed,
			AppRequest,
			Permissions
		}

		/// <summary>
		/// The state machine filters on this value: Init and Login requests are settled by the init
		/// and login states, and the others are started in StateLoggedIn.
		/// </summary>
		public RequestType						Type{ get; protected set; }
		public bool								IsComplete { get; protected set; }
		public Facebook.Unity.IResult			Result { get; protected set; }

		public FacebookRequest( RequestType type, System.Action<FacebookRequest> onCompleteCallback=null )
		{
			Type = type;
			IsComplete = false;
			m_onCompleteCallback = onCompleteCallback;
			// Zero is not in RequestErrorTypes and is below 400, so this leaves RequestError null
			// and IsErrored false.
			ErrorCode = 0;
		}

		public bool								HasStarted{ get; protected set; }

		/// <summary>
		/// The setter turns a code into a category. 400, 403 and 1001 come from the table, and any
		/// other code of 400 or more becomes Unknown, so 404 is Unknown. Codes below 400 that are
		/// not in the table leave the error state as it is.
		/// </summary>
		public int								ErrorCode
		{
			get { return m_errorCode; }
			protected set {
				m_errorCode = value;
				FacebookRequestError errCode;
				if( RequestErrorTypes.TryGetValue( m_errorCode, out errCode ) )
				{
					RequestError = errCode;
					IsErrored = true;
				}
				else if( value >= 400 )
				{
					RequestError = FacebookRequestError.Unknown;
					IsErrored = true;
				}
			}
		}
		public FacebookRequestError?			RequestError{ get; protected set; }
		public bool							 	IsErrored{ get; protected set; }

		/// <summary>
		/// The IsComplete guard means only the first call takes effect and the callback fires at
		/// most once. A result with an Error string sets code 400, which maps to BadRequest.
		/// </summary>
		public void								Complete( Facebook.Unity.IResult result=null )
		{
			if( !IsComplete )
			{
				IsComplete = true;
				Result = result;
				if( Result != null && !string.IsNullOrEmpty(Result.Error) )
				{
					IsErrored = true;
					ErrorCode = 400;
				}
				if( m_onCompleteCallback != null )
					m_onCompleteCallback( this );
			}
		}
		/// <summary>
		/// This behaves like Complete with no result, except that it forces code 400 (BadRequest),
		/// so the callback sees an errored request.
		/// </summary>
		public void								CompleteAsFailure()
		{
			if( !IsComplete )
			{
				IsComplete = true;
				Result = null;
				IsErrored = true;
				ErrorCode = 400;
				if( m_onCompleteCallback != null )
					m_onCompleteCallback( this );
			}
		}

		/// <summary>
		/// The base version only marks the request started. Subclasses override it to issue the SDK
		/// call, which later calls Complete.
		/// </summary>
		public virtual void						Begin()
		{
			HasStarted = true;
		}

		public override string ToString ()
		{
			return string.Format ("[FacebookRequest: Type={0}, IsComplete={1}, Result={2}, HasStarted={3}, ErrorCode={4}, RequestError={5}, IsErrored={6}]", Type, IsComplete, Result, HasStarted, ErrorCode, RequestError, IsErrored);
		}

		private System.Action<FacebookRequest>	m_onCompleteCallback;

		private int								m_errorCode;
		public static readonly Dictionary<int, FacebookRequestError> RequestErrorTypes = new Dictionary<int, FacebookRequestError>()
		{
			{ 400, FacebookRequestError.BadRequest },
			{ 403, FacebookRequestError.Forbidden },
			{ 1001, FacebookRequestError.LoginInvalidated },	//arbitrary number for authentication errors
		};
	}

	public class FacebookAPIRequest : FacebookRequest
	{
		/// <summary>
		/// This is prepended to every endpoint, so "/me/friends" becomes "/v2.4/me/friends".
		/// </summary>
		public static readonly string c_versionString = "/v2.4";
		public FacebookAPIRequest( string endpoint, Facebook.Unity.HttpMethod httpMethod, WWWForm formData, System.Action<FacebookRequest> onCompleteCallback=null ):base( RequestType.Graph, onCompleteCallback )
		{
			m_endpoint = c_versionString + endpoint;
			m_httpMethod = httpMethod;
			m_formData = formData;
		}
		public FacebookAPIRequest( string endpoint, Facebook.Unity.HttpMethod httpMethod, Dictionary<string, string> fields, System.Action<FacebookRequest> onCompleteCallback=null ):base( RequestType.Graph, onCompleteCallback )
		{
			m_endpoint = c_versionString + endpoint;
			m_httpMethod = httpMethod;
			m_dictionaryData = fields;
		}

		public override void Begin ()
		{
			base.Begin();
			// Form data takes precedence. The dictionary is used only when no WWWForm was
			// supplied.
			if( m_formData != null )
				Facebook.Unity.FB.API( m_endpoint, m_httpMethod, OnRequestFinished, m_formData );
			else
				Facebook.Unity.FB.API( m_endpoint, m_httpMethod, OnRequestFinished, m_dictionaryData );
		}

		void OnRequestFinished( Facebook.Unity.IResult result )
		{
			Complete( result );
		}

		private string							m_endpoint;
		private Facebook.Unity.HttpMethod		m_httpMethod;
		private WWWForm							m_formData;
		private Dictionary<string, string>		m_dictionaryData;
	}

	public class FacebookFeedRequest : FacebookRequest
	{
		public FacebookFeedRequest( FacebookFeedConfig config, System.Action<FacebookRequest> onCompleteCallback=null ):base( RequestType.Feed, onCompleteCallback )
		{
			m_feedConfig = config;
		}

		public override void Begin ()
		{
			base.Begin();

			// The config's link and picture strings are normalised into Uri objects for FeedShare.
			// A string UriBuilder cannot parse makes it throw UriFormatException.
			System.UriBuilder linkBuilder = new System.UriBuilder( m_feedConfig.Link );
			System.UriBuilder pictureBuilder = new System.UriBuilder( m_feedConfig.PictureURL );

			System.Uri linkURI = linkBuilder.Uri;
			System.Uri pictureURI = pictureBuilder.Uri;

			Facebook.Unity.FB.FeedShare(
				m_feedConfig.ToID, 
				linkURI,
				m_feedConfig.LinkName, 
				m_feedConfig.LinkCaption, 
				m_feedConfig.LinkDescription, 
				pictureURI,
				m_feedConfig.MediaSource,
				OnFeedFinished
			);
		}

		void OnFeedFinished( Facebook.Unity.IResult result )
		{
			Complete( result );
		}

		private FacebookFeedConfig				m_feedConfig;
	}
	#endregion FacebookHelpers
}

using System.Collections.Generic;
using Facebook.Unity;
using Facebook.MiniJSON;
using MelriLor.Core;
using MelriLor.FenbeLio;
using MelriLor.FenbeLio.Services;
using MelriLor.FenbeLio.GamePlatform;
using UnityEngine;
using System.Collections;

/// <summary>
/// Class that represents facebook friend objects and contains functions related to facebook connect and Facebook API calls.
/// </summary>
public class OddballSocialManager : MonoBehaviour
{
    #region Static Variables

    private static OddballSocialManager s_instance = null;

    #endregion

    #region Inspector Variables

    [SerializeField]
    public int NumOfFriendsInvite = 20;

	public string[] FriendPushMessages = new string[] {
		"Notification_Friend_01_Message",
		"Notification_Friend_02_Message",
		"Notification_Friend_03_Message"
		};

	public string[] FriendPushTitles = new string[] {
		"Notification_Friend_01_Title",
		"Notification_Friend_02_Title",
		"Notification_Friend_03_Title"
		};

	#endregion

	#region Member Variables

	private FenbeLioManager fenbelio;

    public System.Action OnFriendsUpdated;

    public System.Action<bool> OnFBLoggedIn;

    private bool friendsUpdated = false;

    public List<long> ValidFriendFenbeLioID;
    #endregion

    #region Properties


    /// <summary>
    /// The instance.
    /// </summary>
    public static OddballSocialManager Instance
    {
        get
        {
            // Lazily found once and cached; returns null if no instance is in the scene.
            if (s_instance == null)
                s_instance = GameObject.FindObjectOfType(typeof(OddballSocialManager)) as OddballSocialManager;

            return s_instance;
        }
    }

    /// <summary>
    /// Whether the player has logged into facebook this session.
    /// </summary>
    public bool FacebookLoggedIn { get; private set; }

    /// <summary>
    /// Caches the player's data which comes from facebook API call when he logs in.
    /// </summary>
    public FacebookFriend UserData { get; private set; }

    /// <summary>
    /// Caches the current player's facebook friends who also play the game. 
    /// </summary>
    public Dictionary<long, FacebookFriend> friendsData { get; private set; }


    /// <summary>
    /// Whether the player's friends data is up to date.
    /// </summary>
    public bool FriendsUpdated
    {
        get { return friendsUpdated; }
        private set { friendsUpdated = value; }
    }

    #endregion

    /// <summary>
    /// Updates the friends data whenever the application is focused.
    /// Keeps the game up to date with doomsday resets when friends switch back to the game.
    /// </summary>
    /// <param name="focus">Whether the application gained focus.</param>
    void OnApplicationFocus(bool focus)
    {
        if (focus && fenbelio != null)
        {
            // A null callback is passed, so results arrive only through the FriendsUpdated event.
            fenbelio.GetService<UserService>().UpdateCurrentFriends(null);
        }
    }

    /// <summary>
    /// OddballSocialNotifications handler
    /// </summary>
    public OddballSocialNotifications NotificationHandler { get; private set; }

    #region Unity Event Functions

    /// <summary>
    /// Instantiates the notification handler on awake as it might be needed when the player logs in and is not dependant on anything else.
    /// </summary>
    void Awake()
    {
        // Created in Awake so the handler's subscriptions to OnFBLoggedIn and OnFriendsUpdated
        // exist before Start can raise them.
        NotificationHandler = new OddballSocialNotifications(this);
    }

    /// <summary>
    /// Initializes facebook connect and caches the fenbelio manager. Facebook connect initialization needs to be done before the player attempts a login.
    /// If the player is already logged into fenbelio and loads the game it will check if they have previously logged into facebook and load friend data if they have.
    /// </summary>
    void Start()
    {
        fenbelio = Singleton<TIRPCubedManager>.Instance.FenbeLioManager;
        // Must be created before OnFenbeLioLogin or OnFenbeLioFriendUpdated run below, since friend
        // parsing writes into it.
        friendsData = new Dictionary<long, FacebookFriend>();

        bool loggedIn = (fenbelio.GetService<UserService>() != null && fenbelio.GetService<UserService>().CurrentUser != null && fenbelio.GetService<UserService>().CurrentUser.HasAuthService("facebook"));
        // FB.Init is called before any login path runs, because the SDK must be initialised first.
        FB.Init(null);
        if (loggedIn)
        {
            Log.Debug("FB: we have logged in with a user that has facebook auth");
            var currentUser = fenbelio.GetService<UserService>().CurrentUser;

            // Handles a session that is already logged in at startup, because the LoginChanged
            // subscription below only catches later changes.
            OnFenbeLioLogin(currentUser);
            var friends = fenbelio.GetService<UserService>().CurrentUserFriends;
            if (friends != null && friends.Count != 0)
            {
                // Copied into a new list because the handler takes a List and CurrentUserFriends
                // is not used as one directly here.
                OnFenbeLioFriendUpdated(new List<User>(friends));
            }
        }
        // Subscribing to FenbeLio events
        fenbelio.GetService<UserService>().FriendsUpdated += OnFenbeLioFriendUpdated;
        fenbelio.GetService<UserService>().LoginChanged += OnFenbeLioLogin;
    }


    #endregion

    /// <summary>
    /// Caches facebook login state when the player logs into FenbeLio.
    /// </summary>
    /// <param name="user">The user that logged in.</param>
    void OnFenbeLioLogin(User user)
    {
        if (user != null && user.HasAuthService("facebook"))
        {
            FacebookLoggedIn = true;

            if (OnFBLoggedIn != null)
            {
                // False marks a login restored from an existing session, as opposed to true from
                // an explicit connect.
                OnFBLoggedIn(false);
            }
        }
    }

    #region Facebook Connect, Login and Callbacks

    /// <summary>
    /// Handles connecting to facebook.
    /// </summary>
    public void OnFBConnectPressed()
    {
        if (ClickerHelpers.ShowErrorIfOffine())
            return;

        Singleton<TIRPCubedManager>.Instance.LoginToFenbeLioWithFacebook(OnFenbeLioLoginSuccessful);
    }

    /// <summary>
    /// Handles logging the player into facebook and updating the user interface if neccessary.
    /// </summary>
    /// <param name="success">Login success or fail</param>
    private void OnFenbeLioLoginSuccessful(bool success)
    {
        if (success)
        {
            FacebookLoggedIn = true;

            if (OnFBLoggedIn != null)
            {
                // The user state update is started only when something listens to OnFBLoggedIn.
                StartCoroutine(OddballManager.Instance.UpdateUserState());
                OnFBLoggedIn(true);
            }
        }
        else
        {
            MessagePopup.ShowErrorMessage("Dialog_FB_CONNECT_ERROR_Message", "Dialog_FB_CONNECT_ERROR_Title");
        }
    }

    IEnumerator SetupUserData()
    {
        // Polls once per frame until the Facebook SDK reports a login, so this can wait
        // indefinitely if it never does.
        while (!FB.IsLoggedIn)
        {
            yield return null;
        }
        Log.Debug("FB: Setup user Data");
        UserData = new FacebookFriend();
        User user = fenbelio.GetService<UserService>().CurrentUser;
        UserData.username = user.Name;

        //send the request for profile icon download
        FB.API("/me/picture?type=square&height=100&width=100", HttpMethod.GET, delegate (IGraphResult result)
        {
            // Assigned even when the texture is null, so a failed download clears any previous
            // icon.
            UserData.icon = result.Texture;

            if (result.Texture != null)
            {
                Log.Debug("FB: User Profile Image downloaded.");
            }
        });
    }
    /// <summary>
    /// Caches and parses the player's PublicUserState data when they log into fenbelio and attempt to obtain their facebook friends that also play the game.
    /// </summary>
    /// <param name="fenbelioFriends"></param>
    public void OnFenbeLioFriendUpdated(List<User> fenbelioFriends)
    {
        // Restarted on every friend update, so several of these coroutines may be waiting at once.
        StartCoroutine(SetupUserData());

        Log.Debug("FB: number of fenbelio friends: " + fenbelioFriends.Count);
        // A fresh list per update; ProcessPublicUserStates later clears and refills it with only
        // friends that parsed.
        ValidFriendFenbeLioID = new List<long>();
        //collect the fenbelio ids of the friends
        foreach (var f in fenbelioFriends)
        {
            ValidFriendFenbeLioID.Add(f.FenbeLioID);
            Log.Debug("FB:friends: " + f.FenbeLioID);
        }
        fenbelio.GetService<PublicUserStateService>().FetchStates(ValidFriendFenbeLioID,
            delegate (bool success, List<PublicUserState> userstates)
            {
                if (success)
                {
                    Log.Debug("FB: FetchStates succeeded. Number of UserStates: " + userstates.Count);
                    //only use the ones with the states
                    ProcessPublicUserStates(userstates);
                    // When no friend parses, listeners are not notified, so the notification
                    // handler never sees friend data ready.
                    if (friendsData.Count > 0)
                    {
                        Log.Debug("FB: Friend data is updated, inform managers and controllers.");
                        Log.Debug("FB: Num of Friend data: " + friendsData.Count);
                        FriendCapsuleManager.Instance.OnPublicUserStateReceived();
                        if (OnFriendsUpdated != null)
                        {
                            OnFriendsUpdated();
                        }
                    }
                }
                else
                {
                    Log.Debug("FB: FetchStates failed.");
                    MessagePopup.ShowErrorMessage("Dialog_FB_ERROR_Message", "Dialog_FB_ERROR_Title");
                }
            });

    }


    /// <summary>
    /// Request the specified friend's icon from facebook.
    /// </summary>
    /// <param name="id">The unique identifier for the friend in question.</param>
    /// <param name="image">The image that will have the icon applied to it.</param>
    public void DownloadFriendIconByID(long id, MeshRenderer image)
    {
        //send the request for image download
        FB.API("/" + friendsData[id].facebookID + "/picture?type=square&height=100&width=100", HttpMethod.GET, delegate (IGraphResult result)
        {
            // Looked up again inside the callback because the entry may have been replaced by a
            // newer parse in the meantime.
            FacebookFriend friend = friendsData[id];
            friend.icon = result.Texture;

            Log.Debug("Image");
            image.material.mainTexture = result.Texture;
        });
    }
    #endregion

    /// <summary>
    /// Requests friends to invite.
    /// </summary>
    public void ReuqestInvitableFriends()
    {
        if (ClickerHelpers.ShowErrorIfOffine())
            return;

        Singleton<SocialShareManager>.Instance.DoInviteShare();
    }

    /// <summary>
    /// Parses the JSON PublicUserStates.
    /// </summary>
    /// <param name="userstates">User states.</param>
    void ProcessPublicUserStates(List<PublicUserState> userstates)
    {
        List<User> friends = (List<User>)fenbelio.GetService<UserService>().CurrentUserFriends;

        // Rebuilt from the returned states so it ends up holding only ids of friends with a valid
        // state and a Facebook account.
        ValidFriendFenbeLioID.Clear();

        //map user ids to friends
        for (int i = 0; i < userstates.Count; ++i)
        {

            PublicUserState state = userstates[i];
            long id = state.UserID;
            // Added first and then removed below in each rejecting branch, so the list ends with
            // only accepted ids.
            ValidFriendFenbeLioID.Add(id);
            //find the person
            User findPerson = friends.Find(m => m.FenbeLioID == id);
            //find their official username and FB profile
            UserAuthService facebook = findPerson.AllAuthServices.Find(m => m.Type == "facebook");

            //Skipping self
            if (id == fenbelio.GetService<UserService>().CurrentUser.FenbeLioID)
            {
                Log.Debug("FB: skip self Removed incomplete data: " + id);
                ValidFriendFenbeLioID.Remove(findPerson.FenbeLioID);
            }
            else if (facebook != null)
            {
                string username = facebook.ID;
                bool valid = ParsePublicUserState(state.State, id, findPerson.Name, username);
                if (!valid)
                {
                    ValidFriendFenbeLioID.Remove(findPerson.FenbeLioID);
                }
            }
            else
            {
                ValidFriendFenbeLioID.Remove(findPerson.FenbeLioID);
            }

        }
    }

    /// <summary>
    /// Helper function for ProcessPublicUserStates. Actually parses the JSON.
    /// </summary>
    /// <param name="userstate">user state</param>
    /// <param name="id">fenbelio id</param>
    /// <param name="alias">alias</param>
    /// <param name="facebookId">facebook id</param>
    bool ParsePublicUserState(string userstate, long id, string alias, string facebookId)
    {
        //should be in some format of JSON
        Dictionary<string, object> parsedObjects = (Dictionary<string, object>)Facebook.MiniJSON.Json.Deserialize(userstate);
        // Missing or empty state JSON counts as invalid, and no friend entry is stored.
        if (parsedObjects == null || parsedObjects.Count == 0)
            return false;

        //temporary variables to hold data
        double investors = 0;
        int resets = 0;
        double earnings = 0;

        //check if the dictionary doesn't have the fields we want
        bool hasInvalidData = (!parsedObjects.ContainsKey("investors") ||
            !parsedObjects.ContainsKey("resets") ||
            !parsedObjects.ContainsKey("earnings"));
        if (hasInvalidData)
            return false;

        //attempt to cast the data
        bool valid = (double.TryParse((string)parsedObjects["investors"], out investors) &&
            int.TryParse((string)parsedObjects["resets"], out resets) &&
            double.TryParse((string)parsedObjects["earnings"], out earnings));

        //cache the data
        FacebookFriend friend = new FacebookFriend();
        friend.doomsday = resets;
        friend.mutants = investors;
        friend.username = alias;
        friend.lifetimeEarnings = earnings;
        friend.facebookID = facebookId;
        // Stored even when parsing failed, so friendsData can contain friends that are excluded
        // from ValidFriendFenbeLioID.
        friendsData[id] = friend;

        Log.Debug("FB: Friend id: " + id + " investors: " + investors + " resets: " + resets);

        return valid;
    }

    /// <summary>
    /// Whether the player has friends that also play the game.
    /// </summary>
    public bool HasFriends()
    {
        return (friendsData != null && friendsData.Count > 0);
    }

    /// <summary>
    /// Class that represents a facebook friend. This class is for transferring JSON from the FB API calls and caching the data need to display things such as the friend leaderboard.
    /// </summary>
    public class FacebookFriend
    {
        public string username;
        public int doomsday { get; set; }
        public double mutants { get; set; }
        public double lifetimeEarnings { get; set; }
        public string facebookID { get; set; }
        public Texture2D icon;
    }
}

/*
 * Manages the row of friend tanks and their name plates. Start creates one tank per locator.
 * Events from the social manager, FriendCapsuleManager and network state then fill in friend names
 * and icons, tank animations and goop levels. A plate shows only while the player is logged in,
 * and only for slots below the friend count. Pressing a tank opens a comparison popup for that
 * friend.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

using UnityEngine.UI;

using MelriLor.Core;


public class TanksController : MonoBehaviour {

	public GameObject[] NamePlates;
	public Transform[] TankLocators;

	public GameObject tankPrefab;

	private bool isLoggedIn = false;

	private static TanksController s_instance;
	/// <summary>
	/// Lazily finds the first TanksController in the scene and caches it.
	/// </summary>
	public static TanksController Instance
	{
		get 
		{
			if ( s_instance == null )
			{
				s_instance	= FindObjectOfType<TanksController>();
			}
			return s_instance;
		}
	}
// --------------------------------------------
	void Awake() {

		OddballSocialManager.Instance.OnFBLoggedIn += OnFacebookLoggedIn;

		FriendCapsuleManager.Instance.OnCapsuleStatusChanged += SetIndividualTankAnimation;
		FriendCapsuleManager.Instance.OnGoopFillerStatusChanged += OnGoopFillerStatusChanged;
		FriendCapsuleManager.Instance.FriendCapsuleDataReady += SetupTanks;
		FriendCapsuleManager.Instance.OnCapsuleFriendChanged += SetupIndividualTank;

		NetworkState.NetworkStateChanged += NetworkStateChanged;
	}

	void Start() {
		InstantiateTanks();
		SetupButtons(0);
	}

	/// <summary>
	/// Each tank is parented to its locator with a reset local transform, and its index i is the
	/// slot used by FriendCapsuleManager events and OnTankPressed.
	/// </summary>
	void InstantiateTanks()
	{
		for ( int i = 0; i < TankLocators.Length; ++i )
		{
			Transform locator = TankLocators[ i ];

			GameObject t = (GameObject) GameObject.Instantiate( tankPrefab, Vector3.zero, Quaternion.identity );

			t.transform.SetParent( locator );
			t.transform.localPosition = Vector3.zero;
			t.transform.localScale = Vector3.one;
			t.transform.localRotation = Quaternion.identity;

			TankPopulator popular = t.GetComponent<TankPopulator>();
			popular.Initialise( i );
		}
	}

	/// <summary>
	/// Re-evaluates the name plates against the current network state now that login is known.
	/// </summary>
	void OnFacebookLoggedIn(bool FirstLogin) {
		isLoggedIn = true;
		NetworkStateChanged( NetworkState.CurrentState );
	}

	/// <summary>
	/// Offline hides all plates, and Online shows one per entry in friendsData; any other status
	/// leaves the plates unchanged.
	/// </summary>
	void NetworkStateChanged( NetworkState.Status status ) {
		if ( status == NetworkState.Status.Offline ) {
			SetupButtons(0);
		}
		else if ( status == NetworkState.Status.Online ) {
			Dictionary<long, OddballSocialManager.FacebookFriend> friendsData = OddballSocialManager.Instance.friendsData;
			int numFriends = 0;
			if (friendsData != null) {
				numFriends = friendsData.Count;
			}
			SetupButtons(numFriends);
		}
	}

	void SetupTanks( List<long> fenbelioIds ) {
		Log.Debug( "FB: Tank Controller: Setup tanks with proper FriendCapsuleManager data: " + fenbelioIds.Count.ToString() );

		Dictionary<long, OddballSocialManager.FacebookFriend> friendsData = OddballSocialManager.Instance.friendsData;

		// For example, 3 ids show plates 0 to 2 when logged in and fill tanks 0 to 2, and any
		// count under 5 also reports the invite event.
		int numFriends = fenbelioIds.Count;

		SetupButtons(numFriends);

		// Only report event if friends are not full.
		if(numFriends < 5){
			ClickerAnalytics.Instance.ReportCTAEvent(true, "Invite Friend", "Social", "Invite");
		}

		// Each id must be a key in friendsData, and i must index both NamePlates and TankLocators.
		for ( int i = 0; i < numFriends; i++ )
		{
			Log.Debug( "FB:Tank Controller - FenbeLioID: " + fenbelioIds[ i ] );
			Log.Debug( "FB:Tank Controller - Set Friend Name: " + friendsData[ fenbelioIds[ i ] ].username );
			SetupIndividualTank( i, fenbelioIds[ i ] );
		}	
	}
	
	public void SetupButtons( int NumOfFriends ) {
		for ( int i = 0; i < NamePlates.Length; i++ ) {
			// Two friends with five plates shows plates 0 and 1, and only while isLoggedIn is
			// true.
			NamePlates[i].SetActive( i < NumOfFriends && this.isLoggedIn );
		}
	}
	
	public void OnTankPressed(string id) {
		Log.Debug( "FB: Tank Controller - On Tank Pressed : " + id );

		int index = -1;
		// The button passes its slot as a string; non-numbers and out-of-range slots are logged
		// and ignored.
		bool parsed = int.TryParse( id, out index );

		if ( !parsed || index < 0 || index >= TankLocators.Length )
		{
			Log.Debug( "FB: Tank Controller - Failed parsing id: " + id );
			return;
		}

		OddballSocialManager.FacebookFriend otherUser = TankLocators[ index ].GetComponentInChildren<TankPopulator>().friendData;
		FriendCapsuleManager.FriendCapsule friendCapsule = FriendCapsuleManager.Instance.GetFriendCapsule( index );

		// If there is no capsule for the slot, the popup gets the current time as the next
		// recharge.
		DateTime nextRecharge = System.DateTime.Now;

		if ( friendCapsule != null )
		{
			nextRecharge = friendCapsule.NextRecharge;
		}

		FriendComparePopup.Instance.ShowPopup(otherUser, OddballSocialManager.Instance.UserData, nextRecharge);
	}

	public void SetTanksAnimationState(string state) {
		// The state is an Animator trigger name, set on every tank that has an Animator.
		foreach(Transform tank in TankLocators) {
			Animator tankAnim = tank.GetComponentInChildren<Animator>();
			if (tankAnim != null)
				tankAnim.SetTrigger(state);
		}
	}		

	public void OnGoopFillerStatusChanged( int index, float goopPercentage )
	{
		TankPopulator populator = TankLocators[ index ].GetComponentInChildren<TankPopulator>();
		
		populator.SetGoopFill( goopPercentage );
	}

	void SetupIndividualTank( int index, long fenbelioId )
	{
		Dictionary<long,OddballSocialManager.FacebookFriend> friendsData = OddballSocialManager.Instance.friendsData;

		// Get name of friend.
		// Split name into words.
		string friendName = friendsData[ fenbelioId ].username;
		// Only the first word of the username goes on the plate, so "First Last" shows "First".
		string[] parts = friendName.Split(' ');

		// Assign name button to friend name.
		NamePlates[index].GetComponentInChildren<Text> ().text = parts [0];
		
		// Find TankFlag Parent.
		TankPopulator poplulator = TankLocators[index].GetComponentInChildren<TankPopulator>();

		// Download the icon of the friend onto the tank.
		OddballSocialManager.Instance.DownloadFriendIconByID( fenbelioId, poplulator.profileImage );

		poplulator.friendData = OddballSocialManager.Instance.friendsData[ fenbelioId ];

	}

	/// <summary>
	/// The integer value of state picks the clip name from TankPopulator.TankAnim, and setting
	/// AnimationName plays it at once.
	/// </summary>
	public void SetIndividualTankAnimation( int index, FriendCapsuleManager.CapsuleStatus state ) {
		
		Log.Debug( "FB: Set tank [" + index.ToString() + "] to " + TankPopulator.TankAnim[ (int)state ] );

		TankPopulator tank = TankLocators[ index ].GetComponentInChildren<TankPopulator>();

		tank.AnimationName = TankPopulator.TankAnim[ (int)state ];
	}

	/// <summary>
	/// Runs every frame, so the button stays hidden even if other code activates it.
	/// </summary>
	void Update()
	{    
		// Always hide the connect to Facebook button
		this.gameObject.transform.Find("2D/ConnectFacebookBtn").gameObject.SetActive(false);
	}
}

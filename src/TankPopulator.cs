/*
 * Drives one friend tank: it plays the tank's state animation, positions and scales the goop fill,
 * registers the particle locator with FriendCapsuleManager and shows the friend's icon.
 * TanksController creates each tank and calls Initialise with the tank's slot index.
 */
using UnityEngine;

using MelriLor.Core;

public class TankPopulator : MonoBehaviour {

	/// <summary>
	/// Indexed by the integer value of FriendCapsuleManager.CapsuleStatus, so the order must match
	/// that enum.
	/// </summary>
	public static readonly string[] TankAnim =
	{
		"tank_empty" ,
		"tank_filling",
		"tank_full",
	};

	public MeshRenderer profileImage;
	public OddballSocialManager.FacebookFriend friendData;

	// TANK PARTS -----------------------------------------
	public Transform ParticlesLocator;
	public Transform GoopControl;

	// plays the given animation
	string animName;
	public string AnimationName {

		get {
			return animName;
		}

		// The name is kept so that OnEnable can replay the current state when the object is
		// re-enabled.
		set {
			animName = value;
			
			Animator anim = transform.GetComponentInChildren<Animator> ();
			
			if (anim != null) {
				Log.Debug ("FB: TankPopulator: play tank animation: " + animName);
				anim.Play (animName);
			}
		}
	}

	public void Initialise( int index )
	{
		FriendCapsuleManager manager = FriendCapsuleManager.Instance;
		
		if ( manager != null )
		{
			manager.FriendCapsuleParticleLocators[ index ] = this.ParticlesLocator;
		}
	}

	public void OnEnable()
	{
		Animator animController = transform.GetComponentInChildren<Animator>();

		animController.Play(this.animName);
	}

	public void SetGoopFill( float goopFillPercentage )
	{
		// Lerp clamps the fill to 0..1 and maps it linearly; a fill of 0.5 gives a y of -0.297 and
		// a scale of 0.8175.
		float yPos = Mathf.Lerp( -0.41f, -0.184f, goopFillPercentage);
		float scale = Mathf.Lerp( 0.455f, 1.18f, goopFillPercentage);

		Log.Debug("FB: Tank Y Pos:" + yPos.ToString() + " ScaleY:" + scale.ToString() ); 

		GoopControl.localPosition = new Vector3( GoopControl.localPosition.x, yPos, GoopControl.localPosition.z );
		GoopControl.localScale = new Vector3( GoopControl.localScale.x, scale, GoopControl.localScale.z );
	}


//--------------------------------------------------

	// Use this for initialization
	void Start() {
		// The friend's icon is copied only if the friend data and its icon are already set when
		// Start runs.
		if (friendData != null && friendData.icon != null) {
			profileImage.material.mainTexture = friendData.icon;
		}	
	}

}

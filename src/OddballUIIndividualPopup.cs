/*
 * Fills the popup's text widgets from an oddball's data and builds an animated, audio-enabled
 * character rig under the Locator transform to show beside them. The rig is rebuilt on each open
 * and destroyed once the popup's exit animation ends. The Popup component is fetched, and event
 * handlers hooked up, lazily on the first open; subclasses extend AddEvents to add their own
 * handlers.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// This popup should be the visual element for introducing the user to each Roomie's data
/// </summary>
[RequireComponent( typeof( Popup ) )]
public class OddballUIIndividualPopup : MonoBehaviour
{
	#region Public Methods And Operators
	[Header( "UI Widgets" )]
	public Text Name;
	public Text Location;
	public Text Perk;
	public Text Description;
	public Transform Locator;
	/// <summary>
	/// Added to every sprite's sorting order on the built rig, e.g. a sprite at order 3 with an
	/// offset of 10 ends at 13.
	/// </summary>
	public int SpriteOffset = 0;


#endregion

	#region Properties
	protected GameObject OddballRig { get; set; }
	protected Popup Popup { get; set; }
#endregion

	#region Methods
	/// <summary>
	/// Runs after the popup finishes closing, so the rig stays visible through the exit animation.
	/// </summary>
	protected virtual void OnExitAnimationEnd()
	{
		if ( this.OddballRig != null )
		{
			GameObject.Destroy( this.OddballRig );
		}
	}
#endregion

	#region Public Methods And Operators
	public void OpenPopup(Oddball oddball)
	{
		this.Name.text = OddballTextData.Name( oddball.Data );
		this.Location.text = OddballTextData.Location( oddball.Data );
		this.Perk.text = OddballTextData.Perk( oddball.Data );
		this.Description.text = OddballTextData.Description( oddball.Data );
		// Removes a rig still held from an earlier open, so repeated opens don't stack rigs under
		// the Locator.
		if (this.OddballRig != null)
		{
			GameObject.Destroy( this.OddballRig );
		}
		this.OddballRig = this.CreateOddballRig( oddball.Data.Resource );
		// A null Popup doubles as a first-open flag, so handlers are subscribed once and reopening
		// does not register them twice.
		if (this.Popup == null)
		{
			this.Popup = this.GetComponent<Popup>();
			this.AddEvents();
		}
		this.Popup.OpenPopup();
	}

	protected virtual void AddEvents()
	{
		this.Popup.OnExitAnimationEnd += OnExitAnimationEnd;
	}

	public void OnCloseClicked()
	{
		this.Popup.ClosePopup();
	}

	GameObject CreateOddballRig( Character data )
	{
		OddballRigCreationWizard wizard = new OddballRigCreationWizard();
		GameObject oddball = wizard
			.EnableAnimation()
			.EnableAudio()
			.EnableUIScaling()
			.Build( this.Locator, data );

		CharacterBuilder characterBuilder = oddball.GetComponent<CharacterBuilder>();

		SpriteRenderer[] spriteRenderers = characterBuilder.GetComponentsInChildren<SpriteRenderer>();
		// Each sprite moves to the "UI" sorting layer, and the offset shifts all of them by the
		// same amount, keeping their order relative to each other.
		for ( int i = 0; i < spriteRenderers.Length; i++ )
		{
			spriteRenderers[ i ].sortingLayerName = "UI";
			spriteRenderers[ i ].sortingOrder += this.SpriteOffset;
		}

		return oddball;
	}
#endregion
}

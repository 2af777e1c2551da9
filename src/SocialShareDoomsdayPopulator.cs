/*
 * Fills the doomsday share card from two SocialShareData assets and two label strings, then shows
 * it. Clear hides the card and drops the sprite references.
 */
using UnityEngine;
using UnityEngine.UI;

public class SocialShareDoomsdayPopulator : MonoBehaviour {

    public Text DoomsdayText;
    public Text MutantText;

    public Image Background;
    public Image ApocalypseBehind;
    public Image Environment;
    public Image Apocalypse;

    /// <summary>
    /// The labels are optional and skipped when unassigned, but all four images and both data
    /// assets must be non-null. The apocalypse asset supplies the background, behind and front
    /// layers, while the environment asset supplies only its EnvironmentLayer.
    /// </summary>
    public void Populate(SocialShareData apocalypse, SocialShareData environment, string doomsdayText, string mutantText)
    {
	    if( DoomsdayText != null ) 
        {
            DoomsdayText.text = doomsdayText;
	    }
	    if( MutantText != null ) 
        {
            MutantText.text = mutantText;
	    }

        // Populate layers with matching SocialShareData
        Background.sprite = apocalypse.BackgroundLayer;
        Environment.sprite = environment.EnvironmentLayer;
        ApocalypseBehind.sprite = apocalypse.BehindApocalypseLayer;
        Apocalypse.sprite = apocalypse.ApocalypseLayer; 
        
        // Prevent unnecessary draw calls by disabling empty panels
        Background.enabled = Background.sprite != null;
        Environment.enabled = Environment.sprite != null;
        ApocalypseBehind.enabled = ApocalypseBehind.sprite != null;
        Apocalypse.enabled = Apocalypse.sprite != null;

        this.gameObject.SetActive(true);
    }

    public void Clear()
    {
        // The card is hidden before the sprites are released; the enabled flags keep their last
        // values.
        this.gameObject.SetActive(false);

        Background.sprite = null;
        Environment.sprite = null;
        ApocalypseBehind.sprite = null;
        Apocalypse.sprite = null;
    }

}

using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Holds only serialized references and no behaviour; the attribute points users to StoreManager.
/// </summary>
[System.Obsolete("This has been replaced by the MelriLor.Store.StoreManager")]
public class IAPStoreManager : MonoBehaviour
{
	public IAPStoreController IAPStoreController;

	public GameObject shopScreen;

	public ClickerButtonColor shopColor;
	public ClickerUIController uiController;

	public ParticleSystem goldParticle;

	public GameObject saleBanner;
}

/// <summary>
/// The dog companion bought in the store: whether the feature is on and whether the player owns
/// the dog.
/// </summary>
public class DogCompanionManager : SingletonInstance<DogCompanionManager>
{
    /// <summary>
    /// Catalogue identifier of the dog companion product.
    /// </summary>
    public static readonly string DogCompanionProductID = "ef0c630efdd047bda5530ed3f64b7add";

    /// <summary>
    /// True once the dog has been claimed.
    /// </summary>
    public bool IsPuchased { get; private set; }

    /// <summary>
    /// True while the dog companion is offered: once the shop screen is unlocked, which also
    /// refreshes the kennel.
    /// </summary>
    public bool IsEnabled
    {
        get { return TutorialManager.Instance.IsUnlocked(TutorialManager.Unlockable.ShopScreen); }
    }

    /// <summary>
    /// Grants the dog after a purchase or a reward.
    /// </summary>
    public void Claim()
    {
        IsPuchased = true;
    }
}

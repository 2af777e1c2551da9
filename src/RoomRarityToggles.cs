using System;

/// <summary>
/// Represents a class that can quickly determine whether something should be active during various rarity levels.
/// </summary>
[Serializable]
public class RoomRarityToggles
{
    /// <summary>
    /// Gets or sets a value indicating whether the props are active on <see cref="ClickerConstants.Rarity.Bronze"/>.
    /// </summary>
    /// <value><c>true</c> if active on bronze; otherwise, <c>false</c>.</value>
    public bool ActiveOnBronze;

    /// <summary>
    /// Gets or sets a value indicating whether the props are active on <see cref="ClickerConstants.Rarity.Silver"/>.
    /// </summary>
    /// <value><c>true</c> if active on silver; otherwise, <c>false</c>.</value>
    public bool ActiveOnSilver;

    /// <summary>
    /// Gets or sets a value indicating whether the props are active on <see cref="ClickerConstants.Rarity.Gold"/>.
    /// </summary>
    /// <value><c>true</c> if active on gold; otherwise, <c>false</c>.</value>
    public bool ActiveOnGold;

    /// <summary>
    /// Gets or sets a value indicating whether the props are active on <see cref="ClickerConstants.Rarity.Platinum"/>.
    /// </summary>
    /// <value><c>true</c> if active on platinum; otherwise, <c>false</c>.</value>
    public bool ActiveOnPlatinum;

    /// <summary>
    /// Determines whether this instance is active by the specified rarity.
    /// </summary>
    /// <returns>The active.</returns>
    /// <param name="rarity">Rarity.</param>
    public bool IsActive(ClickerConstants.Rarity rarity)
    {
        // Each rarity maps to its own flag. Any other value, including ones added later, counts as
        // inactive.
        switch (rarity)
        {
            case ClickerConstants.Rarity.Bronze:
                return ActiveOnBronze;
            case ClickerConstants.Rarity.Silver:
                return ActiveOnSilver;
            case ClickerConstants.Rarity.Gold:
                return ActiveOnGold;
            case ClickerConstants.Rarity.Platinum:
                return ActiveOnPlatinum;
            default:
                return false;
        }
    }
}

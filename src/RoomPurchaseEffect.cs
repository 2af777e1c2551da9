using UnityEngine;

/// <summary>
/// The room purchase effect is used to drive certain effects when room purchase/upgrades happen.
/// </summary>
public class RoomPurchaseEffect : MonoBehaviour
{
    /// <summary>
    /// The root node of this effect.
    /// </summary>
    public Transform RootNode;

    /// <summary>
    /// The rarity that this effect is tied too. Used for pooling.
    /// </summary>
    public ClickerConstants.Rarity Rarity;

    /// <summary>
    /// Gets a value indicating whether this instance is handling an upgrade event.
    /// </summary>
    /// <value><c>true</c> if this instance is upgrade event; otherwise, <c>false</c>.</value>
    private bool m_upgradeEvent = false;

    /// <summary>
    /// Gets the room.
    /// </summary>
    /// <value>The room.</value>
    public RoomUI Room { get; private set; }

    /// <summary>
    /// Gets the visuals.
    /// </summary>
    /// <value>The visuals.</value>
    public RoomUI.LevelUpVisuals Visuals { get; private set; }

    /// <summary>
    /// Gets a value indicating whether this instance destroy on finish.
    /// </summary>
    /// <value><c>true</c> if this instance destroy on finish; otherwise, <c>false</c>.</value>
    public bool DestroyOnFinish { get; private set; }

    private Animator m_animator;

    /// <summary>
    /// Trigger this instance.
    /// </summary>
    /// <param name="parent">Parent.</param>
    /// <param name="room">Room.</param>
    /// <param name="visuals">Visuals.</param>
    public void Trigger(Transform parent, RoomUI room, RoomUI.LevelUpVisuals visuals)
    {
        // Assign the root node to the parent.
        RootNode.SetParent(parent, false);

        Room = room;
        Visuals = visuals;
        // This is true only for a level-up that changes rarity. The unlock effect passes null
        // visuals, so it is never an upgrade event.
        m_upgradeEvent = Visuals != null && Visuals.PurchaseInfo.PreviousLevel.Rarity != Visuals.PurchaseInfo.CurrentLevel.Rarity;

        // The animator is cached here so Reset can rewind it when a pooled effect is reused.
        m_animator = GetComponent<Animator>();
        if (m_animator != null)
            m_animator.SetTrigger("tap");
    }

    /// <summary>
    /// Reset for pool reuse.
    /// </summary>
    public void Reset()
    {
        if (m_animator != null)
        {
            // Rewind both animator layers and clear pending triggers. Otherwise a reused pooled
            // effect would resume mid-animation or fire a stale trigger.
            m_animator.Play("setup", 0);
            m_animator.Play("setup", 1);
            m_animator.ResetTrigger("tap");
            m_animator.ResetTrigger("upgrade_rarity");
        }
    }

    public void OnUnlockEvent()
    {
        if (Room)
        {
            Room.OnUnlockEvent();
            AdUtils.startSession();
        }
    }

    public void OnDestroyEvent()
    {
        Destroy(RootNode.gameObject);
    }

    /// <summary>
    /// Raises the upgrade event event.
    /// </summary>
    public void OnUpgradeEvent()
    {
        // On a rarity change the room is not told yet; the extra "upgrade_rarity" animation plays
        // first, and OnRarityChangeEvent notifies the room instead.
        if (m_upgradeEvent)
        {
            Animator animator = GetComponent<Animator>();
            if (animator != null)
                animator.SetTrigger("upgrade_rarity");
        }
        else if (Room)
        {
            Room.OnUpgradeEvent();
        }
    }

    /// <summary>
    /// Raises the rarity change event event.
    /// </summary>
    public void OnRarityChangeEvent()
    {
        if (Room)
        {
            Room.OnUpgradeEvent();
        }
    }

    /// <summary>
    /// Raises the finish event event.
    /// </summary>
    public void OnFinishEvent()
    {
        // For a rarity upgrade, the first finish only clears the flag. The effect goes back to the
        // pool on the following finish. Unlock effects have no visuals, so nothing is returned.
        if (m_upgradeEvent)
        {
            m_upgradeEvent = false;
        }
        else if (Visuals != null)
        {
            VisualsPool<UpgradeEffectsPool>.Instance.ReturnResource(Visuals.Effect);
        }
    }
}

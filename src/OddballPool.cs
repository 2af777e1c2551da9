using UnityEngine;

/// <summary>
/// Hands out the oddball character shown in a room and takes it back when the room changes.
/// </summary>
public class OddballPool : VisualsPool<OddballPool>
{
    private const string c_stepMessage = "Step 10 of 19: oddballs: OddballManager, OddballPool, OddballPerksManager";

    /// <summary>
    /// The visual for the oddball of the given sector and room index, or null when that room shows
    /// none.
    /// </summary>
    public OddballVisual GetResource(int sectorIndex, int roomIndex)
    {
        throw new System.NotImplementedException(c_stepMessage);
    }

    /// <summary>
    /// Parks the visual back under the pool container, as the other pools do.
    /// </summary>
    public void ReturnResource(OddballVisual visual)
    {
        if (visual != null)
        {
            visual.Object.Reparent(Container);
        }
    }

    public class OddballVisual
    {
        public GameObject Object { get; set; }
    }
}

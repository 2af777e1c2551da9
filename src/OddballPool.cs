using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Hands out the oddball character shown in a room and takes it back when the room changes.
/// </summary>
public class OddballPool : VisualsPool<OddballPool>
{
    /// <summary>
    /// One visual per oddball ID, built the first time its room asks for it.
    /// </summary>
    private Dictionary<int, OddballVisual> m_visuals = new Dictionary<int, OddballVisual>();

    /// <summary>
    /// The visual for the oddball of the given sector and room index, or null when that room shows
    /// none.
    /// </summary>
    public OddballVisual GetResource(int sectorIndex, int roomIndex)
    {
        Oddball oddball = OddballManager.Instance.GetOddballForRoom(sectorIndex, roomIndex);
        if (oddball == null || !oddball.IsUnlocked)
        {
            return null;
        }

        OddballVisual visual;
        if (!m_visuals.TryGetValue(oddball.OddballID, out visual))
        {
            visual = new OddballVisual();
            visual.Object = new OddballRigCreationWizard().EnableAnimation().Build(Container, oddball.Data.Resource);
            m_visuals.Add(oddball.OddballID, visual);
        }
        return visual;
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

/*
 * Shows each trophy tier once its count reaches 10 and tints the dirt with the colour at the
 * sector's index, so dirt_colors needs an entry for every sector index passed in.
 */
using UnityEngine;

public class RarityTrophyController : MonoBehaviour
{
    // Trophies
    public GameObject silverTrophy;
    public GameObject goldTrophy;
    public GameObject platinumTrophy;

    public UnityEngine.UI.Image dirt;
    public Color[] dirt_colors;

    public void SetupTrophies(int SectorIndex, int silverTrophiesNum, int goldTrophiesNum, int platinumTrophiesNum)
    {
        silverTrophy.SetActive(silverTrophiesNum >= 10);
        goldTrophy.SetActive(goldTrophiesNum >= 10);
        platinumTrophy.SetActive(platinumTrophiesNum >= 10);

        dirt.color = dirt_colors[SectorIndex];
    }
}

using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Represents an object that is responsible for constructing the visuals for the diorama.
/// </summary>
public class SectorBuilder : MonoBehaviour
{
    /// <summary>
    /// The high spec 3D room templates.
    /// </summary>
    public ResourcesObject[] Room3DTemplatesHighSpec;

    /// <summary>
    /// The low spec 3D room templates.
    /// </summary>
    public ResourcesObject[] Room3DTemplatesLowSpec;

    /// <summary>
    /// The artist room UI templates.
    /// </summary>
    public AssetObject RoomUITemplate;

    /// <summary>
    /// The rooms.
    /// </summary>
    public List<Room> Rooms;

    public bool ForceLowSpec = false;

    void Awake()
    {
        // At runtime the editor flag is false, so only a low-memory device switches to low-spec
        // rooms.
        Build3DRooms(false, true);
    }

    /// <summary>
    /// Build this instance.
    /// </summary>
    public void Build()
    {
        // Actually, now this is an empty method. No rooms should ever be built here.
    }

    public void Remove3DRooms()
    {
        for (int i = 0; i < Rooms.Count; i++)
        {
            Transform t = Rooms[i].Locator;
            for (int j = 0; j < t.childCount; ++j)
            {
                ClickerHelpers.DestroyObject(t.GetChild(j).gameObject);
            }
        }
    }


    /// <summary>
    /// Build the 3D world environments (the art assets).
    /// </summary>
    public void Build3DRooms(bool editor, bool highspec)
    {
        // Loop through each room (the room index should equal the rarity type).
        for (int i = 0; i < Rooms.Count; ++i)
        {
            // First load up the 3D art assets for this room.
            Room room = Rooms[i];
            GameObject instance = null;

            if (UseLowSpec(editor, highspec))
            {
                instance = Instantiate(Room3DTemplatesLowSpec[i].LoadAs<GameObject>(true)) as GameObject;
            }
            else
            {
                instance = Instantiate(Room3DTemplatesHighSpec[i].LoadAs<GameObject>(true)) as GameObject;
            }

            // False keeps the template's local placement under the room locator.
            instance.transform.SetParent(room.Locator, false);
        }
    }

    private bool UseLowSpec(bool editor, bool highspec)
    {
        DeviceQualityManager qm = DeviceQualityManager.Instance;
        // A low-memory device always gets low spec, whatever the arguments say.
        if (qm && DeviceQualityManager.Instance.CurrentDevice.MemoryCapability == DeviceQualityManager.MemoryCapability.Low)
        {
            return true;
        }

        // In the editor, passing highspec false selects low spec.
        if (editor && !highspec)
        {
            return true;
        }

        return false;
    }
}

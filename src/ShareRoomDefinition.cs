/*
 * Asset holding one room's background colour, name-plate colours and image, loaded by the roomie
 * populator.
 */
using UnityEngine;

public class ShareRoomDefinition : ScriptableObject 
{
    public string   RoomID;
    public Color    BackgroundColour;
    public Color    NamePlateColour;
    public Color    NamePlateGradient;
    public Sprite   RoomImage;
}

/*
 * Base that exposes a character rig and whether a character is shown; only subclasses can set
 * either.
 */
using UnityEngine;

public class RoomCharacterRigHolder : MonoBehaviour
{
    public CharacterBuilder CharacterRig { get; protected set;}
    public bool HasCharacter { get; protected set; }
}

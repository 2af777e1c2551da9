/*
 * Declares LevelupObjectController, a MonoBehaviour with no members.
 */
using MelriLor;
using UnityEngine;
using UnityEngine.UI;

public class LevelupObjectController : MonoBehaviour
{

}

/*
 * Declares an empty LevelUpObjectManager component and a GameLevel class holding only a
 * constructor.
 */
using MelriLor;
using UnityEngine;

public sealed class LevelUpObjectManager : MonoBehaviour
{

}

public class GameLevel
{
    public GameLevel()
    {

    }
}

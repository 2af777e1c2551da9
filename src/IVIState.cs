/*
 * Implicit values follow declaration order from 0, so Done, which has no comment, is 5.
 */
using UnityEngine;

public enum IVIState
{
    Ready,//0
    Leaving,//1
    Left,//2
    Kill,//3
    Idle,//4
    Done,
}

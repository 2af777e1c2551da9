/*
 * Receives callbacks when the enter, reopen or exit transition animations finish.
 */
using UnityEngine;

public interface ITransitionAnimationHandler
{
    void OnEnterAnimationComplete();
    void OnReopenAnimationComplete();
    void OnExitAnimationComplete();
}

/*
 * Animator state behaviour that blocks and unblocks input on a DoomsdayScreenController's
 * InputShield as animation states are entered and left.
 */
using UnityEngine;


public class DoomsdayScreenBehaviour : StateMachineBehaviour
{
    public bool DisableInputOnEnter;

    public bool EnableInputOnExit;

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        DoomsdayScreenController screenBase = animator.GetComponent<DoomsdayScreenController>();

        // Does nothing if the Animator's object has no DoomsdayScreenController. The enter and
        // exit flags are independent, so a state may disable input without enabling it again.
        if (screenBase != null && DisableInputOnEnter)
        {
            screenBase.InputShield.interactable = false;
        }
    }

    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        DoomsdayScreenController screenBase = animator.GetComponent<DoomsdayScreenController>();

        if (screenBase != null && EnableInputOnExit)
        {
            screenBase.InputShield.interactable = true;
        }
    }
}

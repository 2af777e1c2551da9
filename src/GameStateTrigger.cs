/*
 * Sets the controller's game state to the configured State when toggled on, and back to Main when
 * toggled off.
 */
using UnityEngine;

public class GameStateTrigger : MonoBehaviour
{
    public ClickerGameController.GameState State;

    public void ToggleState(bool on)
    {
        if(on)
        {
            ClickerGameController.Instance.State = State;
        }
        else
        {
            ClickerGameController.Instance.State = ClickerGameController.GameState.Main;
        }
    }
}

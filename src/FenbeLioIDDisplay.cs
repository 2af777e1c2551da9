/*
 * Fills the required Text with TextFormat, inserting the manager's FenbeLioID each time the object
 * is enabled.
 */
using UnityEngine;
using UnityEngine.UI;
using MelriLor.Core;

[RequireComponent(typeof(Text))]
public class FenbeLioIDDisplay : MonoBehaviour {

    public string TextFormat;
	// Use this for initialization
	void OnEnable () 
    {
        Refresh();
	}

    void Refresh()
    {
        var text = GetComponent<Text>();

        // With no manager instance, the literal XXXX fills the format slot instead.
        if(Singleton<TIRPCubedManager>.Instance == null)
        {
            text.text = string.Format(TextFormat, "XXXX");
        }
        else
        {
            text.text = string.Format(TextFormat, Singleton<TIRPCubedManager>.Instance.FenbeLioID);
        }
        
    }
}

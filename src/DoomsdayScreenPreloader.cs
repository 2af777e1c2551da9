/*
 * Fetches the "Investors" popup from the required sibling PopupManager during Awake.
 */
using UnityEngine;

[RequireComponent(typeof(PopupManager))]
public class DoomsdayScreenPreloader : MonoBehaviour
{
	private void Awake()
	{
		Popup popup = GetComponent<PopupManager>().Get("Investors");
		if (popup != null)
		{
		}
	}
}

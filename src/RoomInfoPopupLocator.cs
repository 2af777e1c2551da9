using UnityEngine;

/// <summary>
/// The room info popup locator.
/// </summary>
public class RoomInfoPopupLocator : MonoBehaviour
{
    /// <summary>
    /// Gets or sets the popup.
    /// </summary>
    /// <value>The popup.</value>
    public RoomInfoPopup Popup { get; set; }

    /// <summary>
    /// The popup template.
    /// </summary>
    public GameObject PopupTemplate;

    /// <summary>
    /// The room.
    /// </summary>
    public Room Room;

    /// <summary>
    /// Shows the popup.
    /// </summary>
    public void ShowPopup()
    {
        // If we don't have one, instantiate one of the popups.
        if (Popup == null && Room != null && Room.Controller != null)
        {
            // Create and initialize the popup.
            GameObject obj = Instantiate(PopupTemplate);
            // Parenting under this locator is what lets OnDisable find and destroy the popup
            // later. Passing false keeps the template's local layout instead of its world
            // position.
            obj.transform.SetParent(this.transform, false);

            Popup = obj.GetComponent<RoomInfoPopup>();
            Popup.Show(Room);
        }
    }

    /// <summary>
    /// Hides the popup.
    /// </summary>
    public void HidePopup()
    {
        // If we have a reference, hide it.
        if (Popup != null)
        {
            Popup.Hide();
            // Dropping the reference lets the next ShowPopup build a new popup, and makes a
            // repeated HidePopup do nothing.
            Popup = null;
        }
    }

    /// <summary>
    /// Raises the disable event.
    /// </summary>
    private void OnDisable()
    {
        // We may have orphaned popups due to our controller changing for whatever reason,
        // so we'll delete the popups any time we're disabled.
        System.Collections.Generic.List<GameObject> popupsToDelete = new System.Collections.Generic.List<GameObject>();
        // Children are collected first and destroyed in a second pass, so walking the transform is
        // never mixed with removing from it.
        for (int i = 0; i < transform.childCount; ++i)
        {
            popupsToDelete.Add(transform.GetChild(i).gameObject);
        }

        for (int i = 0; i < popupsToDelete.Count; ++i)
        {
            Destroy(popupsToDelete[i]);
        }

        // Clear the reference so ShowPopup does not skip creating a popup after re-enabling.
        Popup = null;
    }
}

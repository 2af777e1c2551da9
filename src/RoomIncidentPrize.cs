/*
 * Shows the prize for one incident. It listens for every incident ending on the IncidentsManager
 * singleton. When the ended incident is the one in Incident, it activates the cash, shares or gold
 * container and writes the amount text.
 */
using UnityEngine;
using UnityEngine.UI;

public class RoomIncidentPrize : MonoBehaviour
{
    public Incident Incident { get; set; }

    public GameObject CashContainer;
    public Text CashText;

    public GameObject MutantContainer;
    public Text MutantText;

    public GameObject GoldContainer;
    public Text GoldText;

    private void Awake()
    {
        SingletonInstance<IncidentsManager>.Instance.OnIncidentEnded += OnIncidentEnded;
    }

    private void OnDestroy()
    {
        // The manager may already be destroyed during teardown, so it only unsubscribes while the
        // manager still exists.
        if (SingletonInstance<IncidentsManager>.Instance != null)
        {
            SingletonInstance<IncidentsManager>.Instance.OnIncidentEnded -= OnIncidentEnded;
        }
    }

    private void OnIncidentEnded(Incident incident, ClickerConstants.Prize prize, string amount)
    {
        // Every instance hears every incident end, so this reference check limits the display to
        // its own incident.
        if (Incident == incident)
        {
            switch (prize)
            {
                case ClickerConstants.Prize.Cash:
                    CashContainer.SetActive(true);
                    CashText.text = amount;
                    break;
                // Shares prizes use the mutant container and text. Any other prize value leaves
                // all containers untouched.
                case ClickerConstants.Prize.Shares:
                    MutantContainer.SetActive(true);
                    MutantText.text = amount;
                    break;
                case ClickerConstants.Prize.Gold:
                    GoldContainer.SetActive(true);
                    GoldText.text = amount;
                    break;
            }
        }
    }
}

/*
 * Each time it is enabled, fills the attached Text with the number of humans awarded per room,
 * using the singular or plural localized format, with "{0} Humans" passed as the default text.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Text))]
public class HumanCountAttaboy : MonoBehaviour
{
    private void OnEnable()
    {
        int humansAwarded = InvestorManager.Instance.humansAwardedPerRoom;
        string humansAwardedKey = humansAwarded == 1 ? "Human_Count_Single" : "Human_Count_Plural";
        string attaboy = LocalizationManager.Instance.GetLocalizedText(humansAwardedKey, "{0} Humans");
        Text textComponent = GetComponent<Text>();
        textComponent.text = string.Format(attaboy, humansAwarded);
    }
}

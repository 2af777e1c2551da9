/*
 * Previews a doomsday share. Populate stores the apocalypse's share data, picks a random
 * environment, fills four layered images and builds the counter labels. Share passes the stored
 * data and labels to SocialShareManager.DoDoomsDayScreenshot, then closes the panel through the
 * parent DoomsdayScreenController. The labels are rebuilt whenever localization reloads.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using MelriLor.Core;

public class SocialSharePanel : MonoBehaviour {

    public Text DoomsdayCountText;
    public Text MutantCountText;

    public Image BackgroundLayer;
    public Image ApocalypseBehindLayer;
    public Image EnvironmentLayer;
    public Image ApocalypseLayer;

    public List<SocialShareData> Environments;

    private SocialShareData m_apocalypseData;
    private SocialShareData m_environmentData;

    private int m_apocalypseIndex;

    private string m_doomsdayText;
    private string m_mutantText;

    void Awake()
    {
        // Rebuilds the counter text whenever localization reloads, and the subscription is
        // removed in OnDestroy.
        LocalizationManager.Instance.onLocalizationLoaded += RefreshText;
    }

    void OnDestroy()
    {
        LocalizationManager.Instance.onLocalizationLoaded -= RefreshText;
    }

    void RefreshText()
    {
        string daysText = LocalizationManager.Instance.GetLocalizedText("Social_Doomsdays", "Doomsday #{0}");
        // Shows the count plus one. With LifeTimeResets at 1233 and an English culture, the
        // default pattern gives "Doomsday #1,234".
        m_doomsdayText = string.Format(daysText, (ClickerGameController.Instance.LifeTimeResets + 1).ToString("N0"));

        string mutantsText = LocalizationManager.Instance.GetLocalizedText("Social_Mutants", "{0} Mutants!");
        // The mutant total is pretty-printed before being placed at {0}.
        m_mutantText = string.Format(mutantsText, ClickerHelpers.PrettyPrintDoubleWithLabelStrippingZeros(InvestorManager.Instance.LifeTimeInvestorsEarned));

        DoomsdayCountText.text = m_doomsdayText;
        MutantCountText.text = m_mutantText;
    }
    public void Populate(ApocalypseDataManager.ApocalypseData data)
    {
        if(data != null)
        {
            m_apocalypseData = data.LoadedShareData;

            m_apocalypseIndex = data.Index;
            // A new environment is drawn on every Populate, independent of the apocalypse.
            m_environmentData = ArrayExtensions.GetRandom(Environments);

            RefreshText();

            // Populate layers with matching SocialShareData
            BackgroundLayer.sprite = m_apocalypseData.BackgroundLayer;
            EnvironmentLayer.sprite = m_environmentData.EnvironmentLayer;
            ApocalypseBehindLayer.sprite = m_apocalypseData.BehindApocalypseLayer;
            ApocalypseLayer.sprite = m_apocalypseData.ApocalypseLayer;

            // Prevent unnecessary draw calls by disabling empty panels
            BackgroundLayer.enabled = BackgroundLayer.sprite != null;
            EnvironmentLayer.enabled = EnvironmentLayer.sprite != null;
            ApocalypseBehindLayer.enabled = ApocalypseBehindLayer.sprite != null;
            ApocalypseLayer.enabled = ApocalypseLayer.sprite != null;

        }else{

            // With null data, only the apocalypse data and the four sprites are cleared; the
            // enabled flags, labels and last environment keep their values.
            m_apocalypseData = null;
            BackgroundLayer.sprite = null;
            EnvironmentLayer.sprite = null;
            ApocalypseBehindLayer.sprite = null;
            ApocalypseLayer.sprite = null;
        }


    }

    public void Share()
    {
        // A DoomsdayScreenController must sit on this object or one of its parents, because
        // CloseSharePanel is called on the result.
        SocialShareManager.Instance.DoDoomsDayScreenshot(m_apocalypseData, m_environmentData, m_doomsdayText, m_mutantText);
        GetComponentInParent<DoomsdayScreenController>().CloseSharePanel();
    }

    void Update()
    {
        // Every frame, this finds the child "chevron (1)" and its "ShareButton" child and
        // deactivates the button; both children must exist, since Find returns null for a missing
        // one.
        gameObject.transform.Find("chevron (1)").Find("ShareButton").gameObject.SetActive(false);
    }
}

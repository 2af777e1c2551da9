/*
 * Builds a scrolling credits list inside a ScrollRect and then scrolls it automatically. Awake
 * loads rows from CreditsData, and CreateCredits instantiates one prefab per row under the scroll
 * content, between a header and a footer, in row order. Update moves the view down a little every
 * frame and jumps back to the top after the end, so the credits loop. Localize passes text rows
 * through LocalizationManager, and ResetOnEnable returns the view to the top each time the
 * component is enabled.
 */
using MelriLor.Core;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

[RequireComponent(typeof(ScrollRect))]
public class Credits : MonoBehaviour
{
    public float ScrollSpeed;
    public bool Localize;
    public bool ResetOnEnable;

    ScrollRect m_scroll;

    public GameObject TitlePrefab;
    public GameObject EntryPrefab;
    public GameObject CopyrightPrefab;
    public GameObject SpacePrefab;

    public GameObject HeaderPrefab;
    public GameObject FooterPrefab;

    private CreditsData m_data;



    /// <summary>
    /// m_scroll and m_data must both be ready before CreateCredits, which reads m_scroll.content
    /// and m_data.Entries; position 1 is the top, so the credits start at their first row.
    /// </summary>
    void Awake()
    {
        m_scroll = GetComponent<ScrollRect>();
        m_data = new CreditsData();
        m_data.Load();
        CreateCredits();

        if(m_scroll != null)
        {
            m_scroll.verticalNormalizedPosition = 1f;
        }
    }

    /// <summary>
    /// Reloads rows from the resource, but CreateCredits adds nothing while the content still has
    /// children, so the visible rows change only if the content was emptied first.
    /// </summary>
    [ContextMenu("RELOAD")]
    public void Reload()
    {
        m_data.Load();
        CreateCredits();
        if (m_scroll != null)
        {
            m_scroll.verticalNormalizedPosition = 1f;
        }
    }

    void OnEnable()
    {
        if (ResetOnEnable && m_scroll != null)
        {
            m_scroll.verticalNormalizedPosition = 1f;
        }
    }

    void Update()
    {
        // Converts ScrollSpeed into normalized units: with a content height of 2000 and
        // ScrollSpeed 100, endPos is 0.0005 and the view moves 0.05 per second, about 20 seconds
        // from top to bottom.
        float endPos = 1f / m_scroll.content.sizeDelta.y;
        m_scroll.verticalNormalizedPosition -= Time.deltaTime * endPos * ScrollSpeed;
        // Passing the bottom (below 0), or any value above the top, wraps back to 1, which makes
        // the credits repeat.
        if (m_scroll.verticalNormalizedPosition > 1f || m_scroll.verticalNormalizedPosition < 0f)
        {
            m_scroll.verticalNormalizedPosition = 1f;
        }
    }

    /// <summary>
    /// Each row is appended as the last child of the content, so the screen order follows Entries;
    /// SetParent with false keeps each prefab's local layout values.
    /// </summary>
    public void CreateCredits()
    {
        // Don't create these again!
        if (m_scroll.content.childCount > 0)
        {
            return;
        }
        GameObject header = Instantiate(HeaderPrefab);
        header.transform.SetParent(m_scroll.content.transform, false);

        List<CreditsEntry> entries = m_data.Entries;

        for (int i = 0; i < entries.Count; ++i)
        {
            CreditsEntry entry = entries[i];
            switch (entry.Type)
            {
                // Header rows use TitlePrefab; HeaderPrefab and FooterPrefab only frame the whole
                // list.
                case CreditsEntry.EntryType.Header:
                    {
                        GameObject titleEntry = Instantiate(TitlePrefab);
                        Text titleEntryText = titleEntry.GetComponentInChildren<Text>();

                        string text = entry.Text;
                        if (Localize)
                        {
                            text = LocalizationManager.Instance.GetLocalizedText(text, text);
                        }
                        titleEntryText.text = text;

                        titleEntry.transform.SetParent(m_scroll.content.transform, false);
                    }
                    break;

                case CreditsEntry.EntryType.Entry:
                    {
                        GameObject entryObj = Instantiate(EntryPrefab);
                        Text norEntryText = entryObj.GetComponentInChildren<Text>();
                        string text = entry.Text;
                        if (Localize)
                        {
                            text = LocalizationManager.Instance.GetLocalizedText(text, text);
                        }
                        norEntryText.text = text;

                        entryObj.transform.SetParent(m_scroll.content.transform, false);
                    }
                    break;

                case CreditsEntry.EntryType.Copyright:
                    {
                        GameObject entryObj = Instantiate(EntryPrefab);
                        Text norEntryText = entryObj.GetComponentInChildren<Text>();

                        string text = entry.Text;
                        if (Localize)
                        {
                            text = LocalizationManager.Instance.GetLocalizedText(text, text);
                        }
                        norEntryText.text = text.Replace("\\n", "\n");

                        entryObj.transform.SetParent(m_scroll.content.transform, false);
                    }
                    break;

                case CreditsEntry.EntryType.Space:
                    {
                        GameObject entryObj = Instantiate(SpacePrefab);
                        entryObj.transform.SetParent(m_scroll.content.transform, false);
                    }
                    break;
                // Version rows are skipped while the app version equals the unknown marker;
                // otherwise the row text is shown with the version appended, and it is never
                // localized.
                case CreditsEntry.EntryType.Version:
                    {
                        if(Parameters.AppVersion != Parameters.UnknownParamString)
                        {
                            GameObject entryObj = Instantiate(EntryPrefab);
                            Text norEntryText = entryObj.GetComponentInChildren<Text>();

							string text = entry.Text;
							norEntryText.text = text + Parameters.AppVersion;

							entryObj.transform.SetParent(m_scroll.content.transform, false);
                        }
                    }
                    break;
            }
        }

        GameObject footer = Instantiate(FooterPrefab);
        footer.transform.SetParent(m_scroll.content.transform, false);
    }
}

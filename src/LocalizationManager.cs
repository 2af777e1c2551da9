using System;
using System.Collections.Generic;
using System.Globalization;

// Some scripts import this namespace; the manager itself is global so the rest reach it without.
namespace OddballServices.Localization
{
}

/// <summary>
/// Holds the texts of one language, keyed by localization key. GameLoader hands it the
/// "Localizations_" + DefaultLocalization table of game_data, whose rows have a "Key" and a "Value"
/// column; until then, and for any key the table lacks, callers get their fallback text.
/// </summary>
public class LocalizationManager
{
    private const string c_defaultLocalization = "English";
    private const string c_keyColumn = "Key";
    private const string c_valueColumn = "Value";

    private static LocalizationManager s_instance;

    /// <summary>
    /// Created on first use, so it is there before any scene object asks for it.
    /// </summary>
    public static LocalizationManager Instance
    {
        get
        {
            if (s_instance == null)
            {
                s_instance = new LocalizationManager();
            }

            return s_instance;
        }
    }

    /// <summary>
    /// Raised each time Setup has loaded a table, so labels can fetch their texts again.
    /// </summary>
    public event Action onLocalizationLoaded;

    private Dictionary<string, string> m_texts = new Dictionary<string, string>();

    /// <summary>
    /// The language whose table GameLoader looks up.
    /// </summary>
    public string DefaultLocalization
    {
        get { return c_defaultLocalization; }
    }

    /// <summary>
    /// Number formats for the language: "." decimals and "," groups.
    /// </summary>
    public CultureInfo CurrentCulture
    {
        get { return CultureInfo.InvariantCulture; }
    }

    /// <summary>
    /// Replaces the texts with the table's rows. Rows without both columns are skipped; a later row
    /// for the same key replaces an earlier one.
    /// </summary>
    public void Setup(List<object> rows)
    {
        m_texts.Clear();

        if (rows != null)
        {
            for (int i = 0; i < rows.Count; ++i)
            {
                Dictionary<string, object> row = rows[i] as Dictionary<string, object>;
                if (row != null && row.ContainsKey(c_keyColumn) && row.ContainsKey(c_valueColumn) && row[c_keyColumn] != null)
                {
                    m_texts[row[c_keyColumn].ToString()] = Convert.ToString(row[c_valueColumn]);
                }
            }
        }

        if (onLocalizationLoaded != null)
        {
            onLocalizationLoaded();
        }
    }

    /// <summary>
    /// The text for the key, or fallback when the key is null or not in the table.
    /// </summary>
    public string GetLocalizedText(string key, string fallback)
    {
        string text;
        if (key != null && m_texts.TryGetValue(key, out text))
        {
            return text;
        }

        return fallback;
    }
}

/*
 * Turns one TSV row into a credits entry: column 0 holds the display text and column 1 the entry
 * type.
 */
using UnityEngine;

public class CreditsEntry
{
    public enum EntryType
    {
        Header = 0,
        Entry,
        Space,
        Copyright,
        Version,
        Invalid

    };

    public string Text { get; private set; }
    public EntryType Type { get; private set; }
 
	public static CreditsEntry Create(TSVFileReader data, int row)
    {
        CreditsEntry entry = new CreditsEntry();
        entry.Text = data.GetString(row, 0);
        string entryType = data.GetString(row, 1);

        // An empty type cell returns null, and Load then drops the row.
        if (!string.IsNullOrEmpty(entryType))
        {
            // Enum.Parse accepts a member name such as "Space" or its number "2", and throws on
            // anything else.
            entry.Type = (EntryType) System.Enum.Parse(typeof(EntryType),  entryType);
        }
        else
        {
            return null;
        }

        return entry;
    }
}

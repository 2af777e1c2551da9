/*
 * Reads the "Credits" text resource as a TSV table and turns each row into a CreditsEntry, keeping
 * only the rows that CreditsEntry.Create accepts.
 */
using System.Collections.Generic;
using UnityEngine;

public class CreditsData
{
    public List<CreditsEntry> Entries;

    private string m_textResource = "Credits";

    public CreditsData()
    {

    }

    public void Load()
    {
        // Clearing also empties the previous list object, so any caller still holding the old
        // Entries reference sees it empty.
        if (Entries != null)
        {
            Entries.Clear();
        }

        Entries = new List<CreditsEntry>();

        TextAsset fileRes = Resources.Load(m_textResource) as TextAsset;
        TSVFileReader tsvFile = new TSVFileReader( fileRes.text, true );

        for( int i = 0; i < tsvFile.NumRows; ++i )
        {
            CreditsEntry Data = CreditsEntry.Create(tsvFile, i);

            if( Data != null )
            {
                Entries.Add( Data );
            }
        }
    }

}

/*
 * Parses tab-separated text into a jagged array of rows and offers two ways to read it. The first
 * is indexed lookup by row and column index or header name. The second is a cursor that GetString
 * advances one cell at a time, wrapping to the next row after each row's last cell. The typed
 * readers all pull from that cursor, so calls must follow the file's column order. Reset rewinds
 * the cursor to the first data row.
 */
using UnityEngine;
using System.Collections.Generic;

public class TSVFileReader
{
    private string[][] Data { get; set; }

    public int NumRows { get { return Data.Length; } }

    public int NumColumns
    {
        get
        {
            // Reports only the first row's width; rows can differ, which GetRowColumnCount shows
            // per row.
            if (NumRows > 0)
                return Data[0].Length;
            return 0;
        }
    }
    
    private string[] ColumnHeaders { get; set; }
    private bool HasTitleRow { get; set; }
    private int CurrentRow { get; set; }
    private int CurrentColumn { get; set; }

    public TSVFileReader(string text, bool hasTitleRow)
    {
        this.HasTitleRow = hasTitleRow;

        var rows = text.Split('\n');

        List<string[]> tempData = new List<string[]>();

        // Split always yields at least one element, so this branch always runs and Data is always
        // assigned.
        if (rows.Length > 0)
        {
            if (HasTitleRow)
            {
                // Carriage returns become spaces so CRLF text splits like LF text; the trailing
                // space is trimmed from the last cell below.
                string headerStr = rows[0].Replace('\r', ' ');
                // A blank header line leaves ColumnHeaders null, but the first line is still
                // skipped as the title.
                if (headerStr.Trim().Length > 0)
                {
                    ColumnHeaders = headerStr.Split('\t');
                    ColumnHeaders[ColumnHeaders.Length - 1] = ColumnHeaders[ColumnHeaders.Length - 1].Trim();
                }
            }
            int startIndex = HasTitleRow ? 1 : 0;

            for (int i = startIndex; i < rows.Length; ++i)
            {
                string rowStr = rows[i].Replace('\r', ' ');

                // Blank and whitespace-only lines are dropped, so row indices count only non-empty
                // data lines. For example, "a\tb\r\n\r\nc" with no title row gives two rows:
                // ["a","b"] and ["c"].
                if (rowStr.Trim().Length > 0)
                {
                    var columns = rowStr.Split('\t');
                    // Only the last cell is trimmed; inner cells keep any surrounding spaces.
                    columns[columns.Length - 1] = columns[columns.Length - 1].Trim();
                    tempData.Add(columns);
                }
            }

            Data = tempData.ToArray();
        }

        this.Reset();
    }

    public void Reset()
    {
        CurrentColumn = 0;
        CurrentRow = 0;
    }

    public int GetRowColumnCount(int row)
    {
        return Data[row].Length;
    }

    public string GetString(int row, int column)
    {
        return Data[row][column];
    }

    public string GetString(int row, string columnName)
    {
        if (HasTitleRow)
        {
            int columnIndex = -1;

            // The loop does not stop at a match, so with duplicate headers the last matching
            // column is used.
            for (int i = 0; i < ColumnHeaders.Length; ++i)
            {
                if (ColumnHeaders[i] == columnName)
                    columnIndex = i;
            }

            if (columnIndex >= 0)
                return GetString(row, columnIndex);
        }

        // Reached when there is no title row or no header matches; it returns an empty string
        // instead of throwing.
        Debug.LogWarning("Invalid column name specified: " + columnName);
        return string.Empty;
    }

    public string GetString()
    {
        try
        {
            // A bad cursor position throws here, before the increment, so the catch below logs and
            // leaves the cursor where it was.
            string text = Data[CurrentRow][CurrentColumn];

            CurrentColumn += 1;
            // Wraps by the current row's own length, so uneven rows are read in full. For rows of
            // 3 and 2 cells the cursor visits (0,0), (0,1), (0,2), (1,0), (1,1).
            if (CurrentColumn >= Data[CurrentRow].Length)
            {
                CurrentColumn = 0;
                CurrentRow += 1;
            }

            return text;
        }
        catch (System.Exception e)
        {
            Debug.LogWarning("Invalid value at [" + CurrentRow + "][" + CurrentColumn + "]: " + e.ToString());
        }

        return string.Empty;
    }

    public int GetInt()
    {
        int result = 0;
        // TryParse sets the result to 0 on failure, so empty or unparsable cells read as 0.
        int.TryParse(GetString(), out result);
        return result;
    }

    public int GetInt(int row, int col)
    {
        int result = 0;
        int.TryParse(GetString(row, col), out result);
        return result;
    }

    public float GetFloat()
    {
        double result = 0;
        // Parses with the current culture as a double, then narrows to float, so the decimal
        // separator follows the device locale.
        double.TryParse(GetString(), out result);
        return (float)result;
    }

    public bool GetBool()
    {
        string text = GetString();

        // Only "1" or "true" in any casing gives true; everything else, including an empty cell,
        // gives false.
        if (text == "1" || text.ToLower() == "true")
            return true;

        return false;
    }

    public Vector3 GetVector3()
    {
        // Split yields at least one part, so x is always tried. Missing parts stay 0 and failed
        // parts become 0: "1,2" gives (1,2,0) and "1,x,3" gives (1,0,3).
        string[] text = GetString().Split(',');
        Vector3 result = Vector3.zero;

        if (text.Length > 0)
            float.TryParse(text[0], out result.x);

        if (text.Length > 1)
            float.TryParse(text[1], out result.y);

        if (text.Length > 2)
            float.TryParse(text[2], out result.z);

        return result;
    }

    public Quaternion GetQuaternion()
    {
        string[] text = GetString().Split(',');
        // Starts from identity (0,0,0,1), so "0,0,0" leaves w at 1. The result is not normalized.
        Quaternion result = Quaternion.identity;

        if (text.Length > 0)
            float.TryParse(text[0], out result.x);

        if (text.Length > 1)
            float.TryParse(text[1], out result.y);

        if (text.Length > 2)
            float.TryParse(text[2], out result.z);

        if (text.Length > 3)
            float.TryParse(text[3], out result.w);

        return result;
    }

    public Color GetColour()
    {
        string[] text = GetString().Split(',');
        // Missing channels keep white's 1, so "1,0,0" gives opaque red; parts that fail to parse
        // become 0.
        Color result = Color.white;

        if (text.Length > 0)
            float.TryParse(text[0], out result.r);

        if (text.Length > 1)
            float.TryParse(text[1], out result.g);

        if (text.Length > 2)
            float.TryParse(text[2], out result.b);

        if (text.Length > 3)
            float.TryParse(text[3], out result.a);

        return result;
    }

    public T GetEnum<T>()
    {
        string text = GetString();
        // Enum.Parse is case-sensitive and throws on unknown names or an empty cell. Unlike
        // GetString, this throw is not caught.
        return (T)System.Enum.Parse(typeof(T), text);
    }

    public bool IsEmpty()
    {
        // Peeks at the current cell without advancing; an out-of-range cursor throws here.
        string data = Data[CurrentRow][CurrentColumn];
        return (data.Length <= 0);
    }
};

/*
 * Looks up the Gregorian month and day of Chinese New Year from a fixed table covering 2018
 * through 2037. Years outside the table log an error and reuse the nearest end entry, so callers
 * always get a date. GetCurrentChineseNewYear works out the date for the current year once per
 * clock kind, UTC or local, and caches it in static fields.
 */
using System;
using UnityEngine;

public sealed class ChineseNewYear
{
    public ChineseNewYear() { }

    private struct Date
    {
        public int Month;
        public int Day;

        public Date(int m, int d)
        {
            Month = m;
            Day = d;
        }
    }

    static readonly int January = 1;
    static readonly int February = 2;
    static readonly int StartingYear = 2018;

    /// <summary>
    /// Indexed by year minus StartingYear, so entry 0 is 2018 and the last of the 20 entries is
    /// 2037. To cover more years, append entries in year order.
    /// </summary>
    static readonly Date[] Years = new Date[]
    {
        new Date(February, 16), // 2018
        new Date(February, 5),  // 2019
        new Date(January, 25),  // 2020
        new Date(February, 12), // 2021
        new Date(February, 1),  // 2022
        new Date(January, 22),  // 2023
        new Date(February, 10), // 2024
        new Date(January, 29),  // 2025
        new Date(February, 17), // 2026
        new Date(February, 6),  // 2027
        new Date(January, 26),  // 2028
        new Date(February, 13), // 2029
        new Date(February, 3),  // 2030
        new Date(January, 23),  // 2031
        new Date(February, 11), // 2032
        new Date(January, 31),  // 2033
        new Date(February, 19), // 2034
        new Date(February, 8),  // 2035
        new Date(January, 28),  // 2036
        new Date(February, 15), // 2037
    };

    /// <summary>
    /// DateTime.MinValue marks a cache that has not been filled yet. Once a value is set, it is
    /// kept for the rest of the process, even after the year changes.
    /// </summary>
    private static DateTime m_chineseNewYearUTC = DateTime.MinValue;
    private static DateTime m_chineseNewYear = DateTime.MinValue;

    public static int GetDayOfChineseNewYear(int year)
    {
        return GetDate(year).Day;
    }

    public static int GetMonthOfChineseNewYear(int year)
    {
        return GetDate(year).Month;
    }

    public static DateTime GetCurrentChineseNewYear(bool utc)
    {
        if (utc)
        {
            if (m_chineseNewYearUTC == DateTime.MinValue)
            {
                m_chineseNewYearUTC = CalculateChineseNewYear(DateTime.UtcNow);
            }
            return m_chineseNewYearUTC;
        }
        else
        {
            if (m_chineseNewYear == DateTime.MinValue)
            {
                m_chineseNewYear = CalculateChineseNewYear(DateTime.Now);
            }
            return m_chineseNewYear;
        }
    }

    private static DateTime CalculateChineseNewYear(DateTime now)
    {
        // The year is clamped the same way GetDate clamps its index. For 2040 the index 22 becomes
        // 19, so the result is February 15, 2037.
        var ptr = Mathf.Clamp(now.Year - StartingYear, 0, Years.Length -1);
        //PTR is the index in the array that our CNY date best starts at
        Date date = GetDate(now.Year);
        return new DateTime(ptr + StartingYear, date.Month, date.Day);
    }

    private static Date GetDate(int year)
    {
        int index = year - StartingYear;
        if(index < 0 || index >= Years.Length)
        {
            Debug.LogError(string.Format("Can not calculate ChineseNewYear for the year {0}. Perhaps need to add more dates?", year));
        }

        return Years[Mathf.Clamp(index, 0, Years.Length - 1)];
    }
}

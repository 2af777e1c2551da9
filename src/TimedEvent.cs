/*
 * Decides whether a seasonal event is open by building start and end dates from inspector-set
 * specifiers and testing the current time against that window. A specifier field of zero takes
 * today's value, and a negative one counts backwards. For lunar events the dates become offsets
 * from that year's Chinese New Year. The window is built from local time and cached until the day
 * of the month changes.
 */
using System;
using UnityEngine;

[Serializable]
public class TimedEvent
{
    public enum DateTimeInfo
    {
        Year = 0,
        Month,
        DayOfMonth,
        DayOfWeek,
        MAX
    }

    [Serializable]
    public struct DateSpecifier
    {
        public int Year;
        public int Month;
        public int DayOfMonth;
    }

    [Serializable]
    public struct DoomsdaySpecifier
    {
        public string Name;
    }

    public enum TimedEventID
    {
        CHRISTMAS,
        HALLOWEEN,
        CHINESE_NEW_YEAR,
        JULY_FOURTH,
        MAX_TIMED_EVENTS // Keep this as last.
    }

    public TimedEventID ID;
    [SerializeField]
    public DateSpecifier startTimeInclusive;
    [SerializeField]
    public DateSpecifier endTimeExclusive;
    [SerializeField]
    public DoomsdaySpecifier doomsdaySpecifics;

    public bool isUTCTime;
    public bool isLunarTime;

    public Action TimeLockUpdated;

    /// <summary>
    /// Starts at 0, which matches no real day, so the first check always builds the window.
    /// </summary>
    private int m_cachedDay;
    private DateTime m_cachedStart;
    private DateTime m_cachedEnd;

    public bool ShouldLockEvent()
    {
        // Only this comparison uses UTC when isUTCTime is set; the cached window is always built
        // from local time.
        DateTime now = isUTCTime ? DateTime.UtcNow : DateTime.Now; 
        SetupStartEndDateTime();
        // Start is inclusive and end exclusive. A window from Dec 20 to Dec 26 is open on Dec 20
        // and closed from midnight of Dec 26.
        bool isInsideWindow = (m_cachedStart.CompareTo(now) <= 0 && m_cachedEnd.CompareTo(now) > 0);
        if (isInsideWindow)
        {
            //Unlock the event
            return false;
        }

        return true;
    }

    private void SetupStartEndDateTime()
    {
        DateTime now = DateTime.Now;
        // Compares only the day number of local time.
        if(now.Day == m_cachedDay)
        {
            return;
        }

        m_cachedDay = now.Day;
        // Start must be set before end, because SetupEndDateTime reads m_cachedStart and may move
        // it back a year.
        SetupStartDateTime();
        SetupEndDateTime();

    }
    private void SetupStartDateTime()
    {
        DateTime now = DateTime.Now;
        DateTime startDateTime = CalculateDateTime(startTimeInclusive, DateTime.Now);
        if(isLunarTime)
        {
            var LunarNewYearMonth = ChineseNewYear.GetMonthOfChineseNewYear(now.Year);
            var LunarNewYearDay = ChineseNewYear.GetDayOfChineseNewYear(now.Year);
            // Month and day are added as offsets, so a specifier of January 1 lands on the New
            // Year itself. In 2024, February 10 is January 1 plus one month plus nine days.
            startDateTime = startDateTime.AddMonths(LunarNewYearMonth - 1);
            startDateTime = startDateTime.AddDays(LunarNewYearDay - 1);
        }
        m_cachedStart = startDateTime;

    }
    private void SetupEndDateTime()
    {
        DateTime now = DateTime.Now;
        DateTime endDateTime = CalculateDateTime(endTimeExclusive, now);
        if (isLunarTime)
        {
            var LunarNewYearMonth = ChineseNewYear.GetMonthOfChineseNewYear(now.Year);
            var LunarNewYearDay = ChineseNewYear.GetDayOfChineseNewYear(now.Year);
            endDateTime = endDateTime.AddMonths(LunarNewYearMonth - 1);
            endDateTime = endDateTime.AddDays(LunarNewYearDay - 1);
        }

        // A window that wraps past December, such as Dec 20 to Jan 5, began last year while today
        // is before its end (Jan 2), and otherwise pushes its end into the next year.
        if(endDateTime.Month < m_cachedStart.Month)
        {
            if(now < endDateTime)
            {
                m_cachedStart = m_cachedStart.AddYears(-1);
            }
            else
            {
                endDateTime = endDateTime.AddYears(1);
            }
        }
        m_cachedEnd = endDateTime;
    }

    private DateTime CalculateDateTime(DateSpecifier dateSpecifier, DateTime now)
    {
        int year = dateSpecifier.Year;
        if (year == 0)
        {
            year = now.Year;
        }
        else if (year < 0)
        {
            // A year of -1 means last year.
            year = year + now.Year;
        }
        int month = dateSpecifier.Month;
        if (month == 0)
        {
            month = now.Month;
        }
        else if (month < 0)
        {
            // -1 gives ((11 % 12 + 12) % 12) + 1 = 12, which is December; -2 gives 11, November.
            month = ((12 + month) % 12 + 12) % 12 + 1;
        }
        int day = dateSpecifier.DayOfMonth;
        if (day == 0)
        {
            day = now.Day;
        }
        else if (day < 0)
        {
            // For a day of -1 in a 31-day month, this gives day 30.
            day = DateTime.DaysInMonth(year, month) + day; // Because DD < 0, DaysInMonth()+DD gives us the correct result here.
        }

        // Out-of-range parts, such as day 31 in a 30-day month, make the DateTime constructor
        // throw.
        DateTime result = new DateTime(year, month, day);
        return result; 
    }

}

/*
 * Answers which timed events are locked right now by scanning the inspector-assigned events array
 * in order. Each TimedEvent checks its own window. Instance finds the scene object lazily on first
 * use.
 */
using UnityEngine;

public class TimeLockManager : MonoBehaviour {

    private static TimeLockManager m_instance;

    public TimedEvent[] events;

    public static System.Action<bool> OnTimeLockInfoChanged;


    public static TimeLockManager Instance
    {
        get
        {
            if(m_instance == null)
            {
                m_instance = FindObjectOfType<TimeLockManager>();
            }
            return m_instance;
        }
    }

    public TimedEvent GetTimedEvent(TimedEvent.TimedEventID id)
    {
        for(int i = 0; i < events.Length; i++)
        {
            TimedEvent e = events[i];
            if(e.ID == id)
            {
                return e;
            }
        }
        return null;
    }

    public bool IsTimeLocked(TimedEvent.TimedEventID id)
    {
        for (int i = 0; i < events.Length; i++)
        {
            TimedEvent e = events[i];
            if (e.ID == id)
            {
                return e.ShouldLockEvent();
            }
        }
        // An ID with no matching entry counts as unlocked.
        return false;
    }

    /// <summary>
    /// Returns the first event in array order whose window is open, so when windows overlap the
    /// earlier entry wins.
    /// </summary>
    public TimedEvent GetCurrentTimedEvent()
    {
        for(int i = 0; i < events.Length; i++)
        {
            TimedEvent e = events[i];
            if(e.ShouldLockEvent() == false)
            {
                return e;
            }
        }

        return null;
    }

    public bool IsTimedEventActive()
    {
        return GetCurrentTimedEvent()  != null;
    }
}

using System;
using System.Collections.Generic;

/// <summary>
/// A kind of incident, as a row of the game data's Incidents table and as
/// IncidentsManager.GetIncidentForLocation(int) returns it: the resource it shows, the taps it
/// takes, the music while it is on screen and its prize. A cash prize's Amount is seconds of the
/// rooms' earnings; gold and shares are paid as the Amount.
/// </summary>
public class IncidentConfig
{
    public IncidentConfig(Dictionary<string, object> data)
    {
        ResourceName = data["ResourceName"].ToString();
        Health = Convert.ToInt32(data["Health"]);
        Music = (MusicTrackType)Enum.Parse(typeof(MusicTrackType), data["Music"].ToString());
        Prize = (ClickerConstants.Prize)Enum.Parse(typeof(ClickerConstants.Prize), data["Prize"].ToString());
        Amount = Convert.ToDouble(data["Amount"]);
    }

    public string ResourceName { get; private set; }
    public int Health { get; private set; }
    public MusicTrackType Music { get; private set; }
    public ClickerConstants.Prize Prize { get; private set; }
    public double Amount { get; private set; }
}

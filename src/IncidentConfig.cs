/// <summary>
/// The setup of an incident at a location, as IncidentsManager.GetIncidentForLocation(int)
/// returns it. Its only caller (MusicManager.PlayMainTheme) tests it against null.
/// </summary>
public class IncidentConfig
{
}

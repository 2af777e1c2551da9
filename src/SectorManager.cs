/// <summary>
/// Singleton component that declares no members beyond its base type.
/// </summary>
public class SectorManager : SingletonInstance<SectorManager>
{
}

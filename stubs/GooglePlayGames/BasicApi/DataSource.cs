// Stand-in for Google Play Games for Unity: DataSource, where a saved game is read from.
namespace GooglePlayGames.BasicApi
{
	public enum DataSource
	{
		ReadCacheOrNetwork
	}
}

// Stand-in for the AWS SDK for Unity: ThirdParty.Json.LitJson.JsonData, the LitJson value the SDK
// bundles. The game's IEventStore (src/Amazon/MobileAnalytics/MobileAnalyticsManager/Internal) names
// it; nothing implements that interface or reads a JsonData, so it carries no members.
namespace ThirdParty.Json.LitJson
{
	public class JsonData
	{
	}
}

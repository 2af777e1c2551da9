// Stand-in for the AppsFlyer SDK for Unity: the AppsFlyer calls the game makes. Nothing is sent: rich
// events are kept in a list and logged, receipts logged. The install's conversion data comes back to
// the callback object, as for an install no campaign brought; receipt validations get no answer.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class AppsFlyer
{
	/// <summary>
	/// One trackRichEvent call.
	/// </summary>
	public class RichEvent
	{
		public string Name;
		public Dictionary<string, string> Values;
	}

	private static List<RichEvent> s_trackedEvents = new List<RichEvent>();

	/// <summary>
	/// Every trackRichEvent call, oldest first.
	/// </summary>
	public static List<RichEvent> TrackedEvents { get { return s_trackedEvents; } }

	public static void init(string devKey)
	{
	}

	public static void setAppID(string appID)
	{
	}

	public static void setIsDebug(bool shouldEnable)
	{
	}

	/// <summary>
	/// The named object's methods would hear the validation answers; the stand-in validates
	/// nothing, so none comes.
	/// </summary>
	public static void createValidateInAppListener(string aObject, string callbackMethod, string callbackFailedMethod)
	{
	}

	/// <summary>
	/// The named object's method hears the install's conversion data on the next frame, as the SDK
	/// sends it: an organic install.
	/// </summary>
	public static void loadConversionData(string callbackObject, string callbackMethod, string callbackFailedMethod)
	{
		new AsyncOperation(() => com.unity3d.player.UnityPlayer.UnitySendMessage(callbackObject, callbackMethod, "{\"af_status\":\"Organic\"}"));
	}

	public static void trackRichEvent(string eventName, Dictionary<string, string> eventValues)
	{
		s_trackedEvents.Add(new RichEvent { Name = eventName, Values = eventValues });
		Debug.Log("AppsFlyer: " + eventName + " {" + string.Join(", ", eventValues.Select(v => v.Key + "=" + v.Value)) + "}");
	}

	public static void validateReceipt(string publicKey, string purchaseData, string signature, string price, string currency, Dictionary<string, string> additionalParameters)
	{
		Debug.Log("AppsFlyer: validate receipt " + purchaseData + " price " + price + " " + currency);
	}
}

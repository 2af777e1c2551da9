/*
 * Fallback parameter source that sets the values to the shared unknown placeholders, except
 * Language, which comes from Unity's system language, and the two bools, which are false.
 */
namespace MelriLor.Core.Platform
{
	public class ParametersPlatform_Stub : ParametersPlatform
	{
		public ParametersPlatform_Stub()
        {
            AppVersion = Parameters.UnknownParamString;
            AppVersionCode = Parameters.UnknownParamString;
            BundleIdentifier = Parameters.UnknownParamString;
            Carrier = Parameters.UnknownParamString;
            DeviceName = Parameters.UnknownParamString; 
			DeviceShortName = Parameters.UnknownParamString;
            DeviceType = Parameters.UnknownParamString;
			IsTablet = false;
            // Always works.
            Language = UnityEngine.Application.systemLanguage.ToString();
            Locale = Parameters.UnknownParamString;
            OS = Parameters.UnknownParamString;
            OsVersion = Parameters.UnknownParamString;
            UDID = Parameters.UnknownParamString;
            // UnknownParamInt has no initializer, so SecurityScore starts at 0.
            SecurityScore = Parameters.UnknownParamInt;
            AdvertisingID = Parameters.UnknownParamString;
            IsAdvertisingTrackingEnabled = false;
            AdvertisingIDType = Parameters.UnknownParamString;
		}
	}
}

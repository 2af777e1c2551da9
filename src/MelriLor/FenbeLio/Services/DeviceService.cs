/*
 * Registers this device with the server whenever the user becomes authenticated, and then
 * registers the push token. Start subscribes to LoginChanged, and OnLoginChanged calls
 * RegisterDeviceInformation. After a successful "/device/set", OnRegisterComplete subscribes once
 * to DeviceRegistered. It sends the token right away when one is known; otherwise
 * OnDeviceRegistered sends it later. The two flags keep the handlers from subscribing twice or
 * sending the token twice.
 */
using MelriLor.Core;
using MelriLor.Notifications;

namespace MelriLor.FenbeLio.Services
{
	public class DeviceService : OnlineService
	{
		private const string SetURL  = "/device/set";
		private const string PushURL = "/device/register/apn";

		private UserService m_userService;

		private string DeviceIDType {
			get { return "odin1_id"; }
		}
		
		private string PushChannel {
			get { return "android"; }
		}
		/// <summary>
		/// Set as soon as the token request is sent and never reset here, so the handlers send the
		/// token at most once per instance.
		/// </summary>
		private bool m_pushTokenSent = false;
		/// <summary>
		/// Prevents adding another DeviceRegistered handler on each successful device registration.
		/// </summary>
		private bool m_attachedToPushService = false;

		public DeviceService ()
		{
		}

		public override void Start (IRequestManager requestManager, IOnlineServiceManager serviceManager)
		{
			base.Start (requestManager, serviceManager);
			m_userService = serviceManager.GetService<UserService>();
			m_userService.LoginChanged += OnLoginChanged;
		}

		public void RegisterDeviceInformation()
		{
			// Without a UDID, neither the device request nor, by its own check, the push token
			// request is sent.
			if(string.IsNullOrEmpty(Parameters.UDID))
				return;

			var request = new Request(SetURL, m_userService.CurrentUser, OnRegisterComplete);
			request.SetArgument("device_id_type", DeviceIDType);
			request.SetArgument("device_identifier", Parameters.UDID);
			request.SetArgument("device_type", Parameters.DeviceType);
			request.SetArgument("device", Parameters.DeviceName);
			request.SetArgument("os_version", Parameters.OsVersion);
			request.SetArgument("locale", Parameters.Locale);
			request.SetArgument("carrier", Parameters.Carrier);
			request.SetArgument("security_score", Parameters.SecurityScore);

			m_requestManager.SendRequest(request);
		}

		public void RegisterPushTokenInformation()
		{
			if(string.IsNullOrEmpty(PushNotifications.Instance.PushToken) || string.IsNullOrEmpty(Parameters.UDID) || string.IsNullOrEmpty(PushChannel))
				return;

			var request = new Request(PushURL, m_userService.CurrentUser);
			request.SetArgument("device_id_type", DeviceIDType);
			request.SetArgument("device_identifier", Parameters.UDID);
			request.SetArgument("push_token", PushNotifications.Instance.PushToken);
			request.SetArgument("channel", PushChannel);

			m_requestManager.SendRequest(request);
			// The flag is set when the request is sent, not when it succeeds, so a failed send is
			// not retried by the handlers.
			m_pushTokenSent = true;
		}

		void OnLoginChanged (User user)
		{
			if(user.IsAuthenticated)
				RegisterDeviceInformation();
		}

		void OnRegisterComplete (Request request)
		{
			if(request.IsSuccessful) {
				if(m_attachedToPushService == false) {
					PushNotifications.Instance.DeviceRegistered += OnDeviceRegistered;
					m_attachedToPushService = true;
				}

				// Sends the token now if one is already known; otherwise the token waits for the
				// DeviceRegistered event.
				if(m_pushTokenSent == false && string.IsNullOrEmpty(PushNotifications.Instance.PushToken) == false)
					RegisterPushTokenInformation();
			}
		}

		void OnDeviceRegistered (string data)
		{
			// The event data is ignored; RegisterPushTokenInformation reads the token from
			// PushNotifications.Instance itself.
			if(m_pushTokenSent == false)
				RegisterPushTokenInformation();
		}
	}
}

/*
 * Wraps Facebook SDK calls as request objects and shares text or cropped screenshots through the
 * Android send-intent chooser. FacebookPermissionsRequest and FacebookAppRequest each start their
 * SDK call in Begin and pass the SDK result to the base request's Complete. The
 * FacebookAppRequestConfig constructor that built a config decides which app request overload is
 * used. For screenshots, DoSocialScreenshot stores a content id in the static Content, then runs a
 * coroutine on the singleton. The coroutine waits for the frame to finish, crops the screen and
 * optionally constrains its aspect ratio, then hands the texture to ShareTexture. OnPostSent later
 * reports the channel together with that stored Content.
 */
using UnityEngine;
using MelriLor.Core;
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using Facebook.Unity;

namespace MelriLor.Social
{
    /// <summary>
    /// Asks for read permissions by logging in, then reads the granted permissions from the Graph
    /// API only if login succeeded; either way the last SDK result reaches Complete.
    /// </summary>
    public class FacebookPermissionsRequest : FacebookRequest
    {
        private string m_permissionsRequested;

        public FacebookPermissionsRequest(string permissionsRequested, Action<FacebookRequest> onCompleteCallback = null) : base(RequestType.Permissions, onCompleteCallback)
        {
            m_permissionsRequested = permissionsRequested;
        }

        public List<string> PermissionsResult { get; private set; }

        public override void Begin()
        {
            base.Begin();

            // The string is split on commas with no trimming, so "email,public_profile" gives two
            // clean entries while "email, public_profile" keeps a leading space on the second.
            List<string> permissions = new List<string>(m_permissionsRequested.Split(','));
            
            FB.LogInWithReadPermissions(permissions, OnLoginFinished);
        }

        private void OnLoginFinished(IResult result)
        {
            // A login error ends the request with the login result itself, and the permissions
            // query never runs.
            if (string.IsNullOrEmpty(result.Error))
            {
                FB.API(FacebookAPIRequest.c_versionString + "/me/permissions", HttpMethod.GET, OnPermissionsRequestFinished);
            }
            else
            {
                Complete(result);
            }
        }

        private void OnPermissionsRequestFinished(IResult result)
        {
            Complete(result);
        }
    }

    /// <summary>
    /// Plain holder for feed post fields; each string starts empty rather than null, while
    /// Properties stays null unless it is set.
    /// </summary>
    public class FacebookFeedConfig
    {
        public string ToID = string.Empty;
        public string Link = string.Empty;
        public string LinkName = string.Empty;
        public string LinkCaption = string.Empty;
        public string LinkDescription = string.Empty;
        public string PictureURL = string.Empty;
        public string MediaSource = string.Empty;
        public string ActionName = string.Empty;
        public string ActionLink = string.Empty;
        public string Reference = string.Empty;
        public Dictionary<string, string[]> Properties;
    }

    public class FacebookAppRequest : FacebookRequest
    {
        private FacebookAppRequestConfig m_config;

        public FacebookAppRequest(FacebookAppRequestConfig config, Action<FacebookRequest> onCompleteCallback = null) : base(RequestType.AppRequest, onCompleteCallback)
        {
            this.m_config = config;
        }

        public override void Begin()
        {
            base.Begin();

            // Each case passes only the fields its constructor filled in; the other properties of
            // the config stay null or at their defaults.
            switch(m_config.AppRequestBehaviour)
            {
                case FacebookAppRequestConfig.AppRequestType.UnTyped:
                    FB.AppRequest(m_config.Message, m_config.To, m_config.Filters, m_config.ExcludeIDs,
                        m_config.MaxRecipients, m_config.Data, m_config.FriendSelectorTitle, OnRequestFinished);
                    break;

                case FacebookAppRequestConfig.AppRequestType.TypedWithTo:
                    FB.AppRequest(m_config.Message, m_config.ActionType, m_config.ObjectId, m_config.To,
                        m_config.Data, m_config.FriendSelectorTitle, OnRequestFinished);
                    break;

                case FacebookAppRequestConfig.AppRequestType.TypedWithFilters:
                    FB.AppRequest(m_config.Message, m_config.ActionType, m_config.ObjectId, m_config.Filters, m_config.ExcludeIDs,
                        m_config.MaxRecipients, m_config.Data, m_config.FriendSelectorTitle, OnRequestFinished);
                    break;
            }
        }

        private void OnRequestFinished(IResult result)
        {
            Complete(result);
        }
    }

    /// <summary>
    /// Settings for an app request that cannot change after construction. Each constructor records
    /// its overload in AppRequestBehaviour and leaves the properties it does not take at their
    /// defaults; for example, the TypedWithTo constructor leaves Filters, ExcludeIDs and
    /// MaxRecipients null.
    /// </summary>
    public class FacebookAppRequestConfig
    {
        public enum AppRequestType
        {
            TypedWithTo,
            TypedWithFilters,
            UnTyped
        }

        public FacebookAppRequestConfig(string message, 
                                        OGActionType actionType, 
                                        string objectId,
                                        string[] to,  
                                        string data = "", 
                                        string friendSelectorTitle = "")
        {
            this.AppRequestBehaviour = AppRequestType.TypedWithTo;

            this.Message = message;
            this.ActionType = actionType;
            this.ObjectId = objectId;
            this.To = to;
            this.Data = data;
            this.FriendSelectorTitle = friendSelectorTitle;
        }

        public FacebookAppRequestConfig(string message, 
                                        OGActionType actionType, 
                                        string objectId, 
                                        List<object> filters=null, 
                                        string[] excludeIds=null, 
                                        int? maxRecipients=null, 
                                        string data = "", 
                                        string friendSelectorTitle = "")
        {
            // Filters, exclusions and the recipient cap are all optional here, so a call with only
            // a message, an action type and an object id picks this constructor.
            this.AppRequestBehaviour = AppRequestType.TypedWithFilters;

            this.Message = message;
            this.ActionType = actionType;
            this.ObjectId = objectId;
            this.Filters = filters;
            this.ExcludeIDs = excludeIds;
            this.MaxRecipients = maxRecipients;
            this.Data = data;
            this.FriendSelectorTitle = friendSelectorTitle;
        }

        public FacebookAppRequestConfig(string message, string[] to=null, List<object> filters=null, string[] excludeIds=null,
            int? maxRecipients=null, string data = "", string friendSelectorTitle = "")
        {
            // Without an action type this constructor selects the untyped request, where To and
            // Filters can both be given.
            this.AppRequestBehaviour = AppRequestType.UnTyped;

            this.Message = message;
            this.To = to;
            this.Filters = filters;
            this.ExcludeIDs = excludeIds;
            this.MaxRecipients = maxRecipients;
            this.Data = data;
            this.FriendSelectorTitle = friendSelectorTitle;
        }

        public string Message { get; private set; }
        public OGActionType ActionType { get; private set; }
        public string ObjectId { get; private set; }
        public string[] To { get; private set; }
        public List<object> Filters { get; private set; }
        public string[] ExcludeIDs { get; private set; }
        public int? MaxRecipients { get; private set; }
        public string Data { get; private set; }
        public string FriendSelectorTitle { get; private set; }   

        public AppRequestType AppRequestBehaviour { get; private set; }
    }

	/// <summary>
	/// Tracks whether a recording preview exists. Each recording action first checks
	/// ReplayKitEnabled, which returns true because ReplayKitAvailable always returns true.
	/// </summary>
	public class ScreenRecorder : Singleton<ScreenRecorder> 
	{
		public bool PreviewAvailable = false;
		public bool m_recordingEnabled = false;

		void Start () {}
		void OnDestroy () {}

		public void StartRecording() 
		{
            if (!ReplayKitEnabled())
            {
                Debug.Log("StartRecording fails - ReplayKitEnabled is false");
                return;
            }
		}
		
		public void StopRecording() 
		{
            if (!ReplayKitEnabled())
            {
                return;
            }
		}
		
		public void DisplayRecording() 
		{
            if (!ReplayKitEnabled())
            {
                return;
            }
		}
		
		public void DiscardRecording() 
		{
            if (!ReplayKitEnabled())
            {
                return;
            }

			PreviewAvailable = false;
		}

		public void ToggleRecordingEnabled(bool enabled) 
		{
		}
		
		public bool ReplayKitAvailable() 
		{
			return true;
		}
		
		public bool ReplayKitEnabled()
		{
			if (!ReplayKitAvailable()) return false;

			return true;
		}

		void OnStartRecordingError()
		{
		}
		
		void OnStopRecordingError()
		{
		}
		
		/// <summary>
		/// OnPreviewAvailable sets PreviewAvailable, and OnPreviewFinished clears it through
		/// DiscardRecording; no other shown code changes this flag.
		/// </summary>
		void OnPreviewAvailable()
		{
			PreviewAvailable = true;
		}
		
		void OnPreviewFinished()
		{
			DiscardRecording();
		}
	}
	
	public class SocialSharing : Singleton<SocialSharing>
	{
		/// <summary>
		/// Holds the arguments of one screenshot share and is passed by value into the coroutine.
		/// ScreenshotAreaZeroToOne is a fraction of the screen, so (0,0)-(1,1) means the whole
		/// screen.
		/// </summary>
		public struct ScreenshotShareInfo
		{
			public Camera TheCamera;
			public Rect ScreenshotAreaZeroToOne;
			public float ConstrainAspectRatio;
			public string FacebookShareText;
			public string TwitterShareText;
			public string ShareLink;
			public string LocalStorageName;
		}

        /// <summary>
        /// Content id of the most recent screenshot share. OnPostSent forwards it, so a newer share
        /// replaces it even if an older one has not reported yet.
        /// </summary>
        public static String Content { get; set; }

		/// <summary>
		/// Builds an Android SEND intent whose text is twitter_message, a space and app_url, and
		/// shows it in a chooser titled "Share" through Android Java classes.
		/// </summary>
		public static void ShareMessage (String generic_message, String twitter_message, String app_url)
		{
            
            //https://forum.unity3d.com/threads/android-intent-and-sharing-bitmaps.280471/
            AndroidJavaClass UnityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
			AndroidJavaObject currentActivity = UnityPlayer.GetStatic<AndroidJavaObject>("currentActivity");



			AndroidJavaObject intent = new AndroidJavaObject("android.content.Intent", "android.intent.action.SEND");
			intent.Call<AndroidJavaObject>("putExtra", "android.intent.extra.TEXT", twitter_message + " " + app_url);
			currentActivity.Call ("startActivity", intent.CallStatic<AndroidJavaObject>("createChooser",intent, "Share"));
		}

		public static void DoSocialScreenshot( Camera _Camera, Rect _ScreenshotAreaZeroToOne, float _ConstrainAspectRatio, string _FacebookShareText, string _TwitterShareText, 
            string _ShareLink, string _LocalStorageName , String contentId) 
		{
			// Content is stored before the capture starts so that OnPostSent can pair a later post
			// with this id. The capture runs on the singleton instance because starting a
			// coroutine needs a MonoBehaviour instance.
			Content = contentId;

			ScreenshotShareInfo shareInfo = new ScreenshotShareInfo ();
			shareInfo.TheCamera = _Camera;
			shareInfo.ScreenshotAreaZeroToOne = _ScreenshotAreaZeroToOne;
			shareInfo.ConstrainAspectRatio = _ConstrainAspectRatio;
			shareInfo.FacebookShareText = _FacebookShareText;
			shareInfo.TwitterShareText = _TwitterShareText;
			shareInfo.ShareLink = _ShareLink;
			shareInfo.LocalStorageName = _LocalStorageName;

			SocialSharing.Instance.StartCoroutine(SocialSharing.Instance.DoScreenShot (shareInfo));
		}

		IEnumerator DoScreenShot( ScreenshotShareInfo newShareInfo )
		{
			// ReadPixels reads the current frame buffer, so waiting for the end of the frame
			// ensures this frame has finished rendering.
			yield return new WaitForEndOfFrame ();


            // The width and height fields of cropArea hold the right and top edges in pixels
            // rather than sizes, which is why w and h are found by subtraction below. For example,
            // area (0,0)-(1,1) on a 1920x1080 screen gives x 0, width 1920, y 0 and height 1080.
            Rect cropArea = new Rect (Screen.width * newShareInfo.ScreenshotAreaZeroToOne.xMin, Screen.height * newShareInfo.ScreenshotAreaZeroToOne.yMin
				, Screen.width * newShareInfo.ScreenshotAreaZeroToOne.xMax, Screen.height * newShareInfo.ScreenshotAreaZeroToOne.yMax);

			float w = cropArea.width - cropArea.x;
			float h = cropArea.height - cropArea.y;
			// A ratio of zero or less leaves the crop unchanged; otherwise the longer side is
			// trimmed evenly around the centre.
			if (newShareInfo.ConstrainAspectRatio > 0f) 
			{
				float aspectRatio = w / h;
				// The wanted ratio is wider than the area, so the width is kept and the height is
				// cut. With w 1920, h 1080 (ratio 1.78) and a target of 2, reducedHeight is 960, y
				// moves up by 60 and the top edge becomes 1020.
				if (newShareInfo.ConstrainAspectRatio > aspectRatio) 
				{
					float reducedHeight = w / newShareInfo.ConstrainAspectRatio;

					cropArea.y += (h - reducedHeight) * 0.5f;
					cropArea.height = cropArea.y + reducedHeight;

					Debug.Log (string.Format ("Constrain ratio from {0} to {1} : height {2} to {3}", aspectRatio, newShareInfo.ConstrainAspectRatio, h, reducedHeight));
					h = reducedHeight;
				} 
				else if (newShareInfo.ConstrainAspectRatio < aspectRatio) 
				{
					// The wanted ratio is narrower, so the height is kept and the width is cut.
					// For the same 1920x1080 area and a target of 1, reducedWidth is 1080, x moves
					// by 420 and the right edge becomes 1500.
					float reducedWidth = h * newShareInfo.ConstrainAspectRatio;

					cropArea.x += (w - reducedWidth) * 0.5f;
					cropArea.width = cropArea.x + reducedWidth;

					Debug.Log (string.Format ("Constrain ratio from {0} to {1} : width {2} to {3}", aspectRatio, newShareInfo.ConstrainAspectRatio, w, reducedWidth));
					w = reducedWidth;
				}
			}

            Debug.Log(string.Format("DoScreenShot captures pixels... x: {0} to {1}, y: {2} to {3}\n -> Texture size is {4} by {5}", cropArea.x, cropArea.width,
                cropArea.y, cropArea.height, w, h));

            // Sizes are truncated to whole pixels. ReadPixels copies the w by h block starting at
            // the crop corner into the texture's origin.
            Texture2D tex = new Texture2D ((int)w, (int)h, TextureFormat.RGB24, false);
            tex.ReadPixels (new Rect (cropArea.x, cropArea.y, w, h), 0, 0);
            
			// Apply uploads the pixels. ShareTexture runs synchronously, so the texture can be
			// destroyed right after it returns, which frees native memory that garbage collection
			// does not reclaim.
			tex.Apply ();
			ShareTexture (newShareInfo, tex);
			Destroy (tex);
		}
		
		
		/// <summary>
		/// Encodes tex as PNG and writes it into the activity's cache directory under a unique
		/// name. It then sends the file as a content URI through a SEND chooser, with the Twitter
		/// text and link as the accompanying text.
		/// </summary>
		public static void ShareTexture(ScreenshotShareInfo newShareInfo, Texture2D tex)
		{
				// get the bytes;
				byte[] bytes = tex.EncodeToPNG();
				//make a filename with a guid
				string ss = Guid.NewGuid().ToString();
				// A new GUID on each call makes each name unique, such as
				// "Name_ScreenShot_<guid>.png", so files from earlier shares are not overwritten.
				string fileName = newShareInfo.LocalStorageName + "_ScreenShot_" + ss + ".png";
				string fullPathName = (UnityEngine.Application.temporaryCachePath + "/" + fileName);
				
				string facebookMessage = newShareInfo.FacebookShareText + " " + newShareInfo.ShareLink;
				
				string twitterMessage = newShareInfo.TwitterShareText + " " + newShareInfo.ShareLink;
				
				{
					AndroidJavaClass UnityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
					AndroidJavaObject currentActivity = UnityPlayer.GetStatic<AndroidJavaObject>("currentActivity");

					AndroidJavaObject file = currentActivity.Call<AndroidJavaObject> ("getCacheDir");
					AndroidJavaClass uri = new AndroidJavaClass("android.net.Uri");

					AndroidJavaObject file2 = new AndroidJavaObject("java.io.File", file, fileName);
                    // This is the part where you actually write the file.
                    AndroidJavaObject FOS = new AndroidJavaObject("java.io.FileOutputStream", file2);
                    AndroidJavaObject BOS = new AndroidJavaObject("java.io.BufferedOutputStream", FOS);

                    // The stream is flushed and closed before the URI is handed out, so the
                    // receiving app reads a complete file.
                    BOS.Call("write", bytes);
                    BOS.Call("flush");
                    BOS.Call("close");

                    AndroidJavaClass FileProvider = new AndroidJavaClass("android.support.v4.content.FileProvider");
                    // getUriForFile needs an authority that matches a FileProvider registered for
                    // the app; here the authority is the bundle identifier plus ".provider".
                    string authority = string.Format("{0}.provider", Parameters.BundleIdentifier);

                    AndroidJavaObject uriObject = FileProvider.CallStatic<AndroidJavaObject>("getUriForFile", currentActivity, authority, file2);

					AndroidJavaObject intent = new AndroidJavaObject("android.content.Intent", "android.intent.action.SEND");
					intent.Call<AndroidJavaObject>("putExtra", "android.intent.extra.TEXT", twitterMessage);
					// The value 1 is Android's FLAG_GRANT_READ_URI_PERMISSION. It lets the chosen
					// app read the content URI without broader storage access.
					int FLAG_GRANT_READ_URI_PERMISSION = 1;
					intent.Call<AndroidJavaObject>("addFlags",FLAG_GRANT_READ_URI_PERMISSION);
					intent.Call<AndroidJavaObject>("putExtra", "android.intent.extra.STREAM", uriObject);
					intent.Call<AndroidJavaObject>("setType", "image/png");
					currentActivity.Call ("startActivity", intent.CallStatic<AndroidJavaObject>("createChooser",intent, "Share"));
				}	
			}



		//----------------------------------------------------------
		// SocialManager Callbacks
		
		public static Action<String, String> OnSocialShared;

		/// <summary>
		/// Logs the post, then passes the channel and the stored Content id to OnSocialShared if
		/// anything has subscribed.
		/// </summary>
		public void OnPostSent(string channel)
		{
			MelriLor.Core.Log.Debug("SocialShareManager: OnPostSent(): channel=" + channel + "\n");
            if (OnSocialShared != null)
            {
				OnSocialShared.Invoke(channel, Content);
            }    
		}
		
		/// <summary>
		/// A failure is only logged. OnSocialShared is not raised, and Content keeps its value.
		/// </summary>
		public void OnPostFailed(string error)
		{
			MelriLor.Core.Log.Debug("SocialShareManager: OnPostFailed(): error=" + error + "\n");
		}

        
    }
	
}

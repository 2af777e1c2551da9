/*
 * Sends Request objects as JSON POSTs over Unity's WWW and polls them to completion. SendRequest
 * wraps the arguments, app version, nonce and session ID in an envelope with the app key and an
 * optional hash, posts it to ServerURL plus the request URL, and records the pair. UpdateRequests
 * must then be called repeatedly; each call drops every entry that finished, failed or timed out,
 * after completing its Request and passing it to the error handler. Headers are static and shared
 * by every instance.
 */
using UnityEngine;
using System;
using System.Text;
using System.Security.Cryptography;
using System.Collections.Generic;
using MelriLor.Core;

namespace MelriLor.FenbeLio
{
	public class WWWRequestManager : IRequestManager
	{
		public WWWRequestManager(ConnectionConfig config, HashAlgorithm hashingAlgo, IRequestErrorHandler errorHandler)
		{
			this.LogLevel = NetworkLogLevel.Off;
			m_connectionConfig = config;
			m_hasher = hashingAlgo;
			m_errorHandler = errorHandler;
			// Stored once so each UpdateRequests call reuses one delegate instead of converting
			// the method group again.
			m_completionCheckAndProcessPredicate = ProcessPossiblyCompletedResponse;
		}
		
		public UnityEngine.NetworkLogLevel LogLevel 
		{
			get;
			set;
		}
		
		public bool IsReady
		{
			get { return true; }
		}

		/// <summary>
		/// Compared with RunTime in seconds; nothing here sets it, and while it is 0 any started,
		/// unfinished request counts as timed out on a later poll.
		/// </summary>
		public Single RequestTimeout
		{
			get;
			set;
		}
		
		public void SendRequest(Request r)
		{
			var jsonString = JSON.Serialise(BuildRequestDataDict(r), false, true);
			
			string url = m_connectionConfig.ServerURL + r.URL;

			var www = new WWW(url, Encoding.UTF8.GetBytes(jsonString), s_headers);
			m_activeRequests.Add(new KeyValuePair<Request, WWW>(r, www));
			r.Begin();
			
			if (LogLevel > NetworkLogLevel.Off)
			{
				Log.Info(string.Format("WWWRequestManager Sending Request: {0}", url));
				if (LogLevel == NetworkLogLevel.Full)
				{
					Log.Debug(string.Format("JSON Request: {0}", jsonString));
				}
			}
		}
		
		public void UpdateRequests()
		{
			m_activeRequests.RemoveAll(m_completionCheckAndProcessPredicate);
		}    
		
		/// <summary>
		/// Changes the static header set, so it applies to later requests from every instance; null
		/// or empty removes the header.
		/// </summary>
		public void SetLanguageAcceptHeader(string content)
		{
			if (string.IsNullOrEmpty(content))
			{
				if (s_headers.ContainsKey(c_acceptLanguageHeaderKey))
				{
					s_headers.Remove(c_acceptLanguageHeaderKey);
				}			
			}
			else
			{
				s_headers[c_acceptLanguageHeaderKey] = content;
			}
		}
		
		static Dictionary<string, string> s_headers = new Dictionary<string, string>()
		{
			{"content-type","application/json"},
		};
		
		const string c_statusHeaderKey = "STATUS";
		
		private string GetAppVersion()
		{
			string version = Parameters.AppVersion;
			if (version == Parameters.UnknownParamString)
			{
				return "1.0";
			}
			else
			{
				return version;
			}
		}
	
		const string c_acceptLanguageHeaderKey = "Accept-Language";
		
		/// <summary>
		/// The copy leaves the caller's RequestData untouched, and the added keys overwrite any
		/// caller arguments with the same names.
		/// </summary>
		private Dictionary<string, object> BuildRequestDataDict(Request r)
		{
			// Build the dictionary and add non-public parameters
			var requestMsg = new Dictionary<string, object>(r.RequestData);
			requestMsg["app_version"] = GetAppVersion();
			requestMsg["nonce"] = CreateRandomNonce(32);
			
			if (r.User == null && r.RequiresSession)
			{
				Log.Error("A request has been created with no user, but requires session is set to True. This request will likely fail");
			}
			
			// Session is optional due to authentication service, so we only set the session id if a user is set
			if (r.User != null)
			{
				requestMsg["session_id"] = r.User.SessionID;
			}
			
			var dataDict = new Dictionary<string, object>();
			dataDict["msg"] = requestMsg;
			dataDict["key"] = m_connectionConfig.AppKey;
			if (r.VerifyMessage)
			{
				// The hash covers only the msg object, serialised with the same Serialise
				// arguments as the request body.
				dataDict["hash"] = CreateHash(requestMsg);
			}
			
			return dataDict;
		}
		
		/// <summary>
		/// Each hash byte becomes two hex digits and the result is lowercased, so bytes 0xAB, 0x05
		/// give "ab05".
		/// </summary>
		private string CreateHash(Dictionary<string, object> message)
		{
			string data = JSON.Serialise(message, false, true);
			byte[] dataAsUTF8 = Encoding.UTF8.GetBytes(data);
			byte[] hash = m_hasher.ComputeHash(dataAsUTF8);
			
			string digest = string.Empty;
			for (int i = 0; i < hash.Length; ++i)
			{
				digest += string.Format("{0:X2}", hash[i]);
			}
			return digest.ToLower();
		}
		
		/// <summary>
		/// With the 32 bytes asked for above, this yields 64 lowercase hex characters.
		/// </summary>
		private string CreateRandomNonce(int length)
		{
			byte[] bytes = new byte[length];
			m_random.GetBytes(bytes);
			
			string nonce = string.Empty;
			for (int i = 0; i < length; ++i)
			{
				nonce += string.Format("{0:X2}", bytes[i]);
			}
			return nonce.ToLower();
		}
		
		private bool ProcessPossiblyCompletedResponse(KeyValuePair<Request, WWW> kvp)
		{
			Request r = kvp.Key;
			WWW www = kvp.Value;
			
			bool isWWWError = !string.IsNullOrEmpty(www.error);
			// A transport error counts as done even when isDone is still false, so errored
			// requests are handled on the same poll.
			bool isDone = www.isDone  || isWWWError? true : false;
			bool isTimeout = r.RunTime > RequestTimeout;

			if (isDone || isTimeout)
			{
				IDictionary<string, object> responseData = null;
				RequestStatus status = null;
				// Three outcomes: unfinished and timed out gives FenbeLioTimeOut with no response
				// data; finished without transport error parses the body and maps an "error"
				// object through RequestStatus, else Error.None; a transport error gives
				// Error.Unknown with the WWW error text.
				if (!isDone && isTimeout)
				{
					status = new RequestStatus(Error.FenbeLioTimeOut, "Timed out FenbeLio side");
				}
				else if (!isWWWError)
				{
					responseData = JSON.Deserialise(www.text) as IDictionary<string, object>;
					if (responseData.ContainsKey("error"))
					{
						status = new RequestStatus(responseData["error"] as IDictionary<string, object>);
					}
					else
					{					
						status = new RequestStatus(Error.None, string.Empty);
					}
				}
				else
				{
					status = new RequestStatus(www.error);
				}
				
				string statusHeader;
				// Applied only to responses without transport error; it sets HttpStatusCode and
				// can only change FenbeLioError from None to HTTPUnhandled.
				if (isDone && !isWWWError && www.responseHeaders.TryGetValue(c_statusHeaderKey, out statusHeader))
				{
					status.SetStatusFromHeader(statusHeader);
				}
				
				if (LogLevel > NetworkLogLevel.Off)
				{
					Log.Info(string.Format("WWWRequestManager Response Received: {0}, Time: {1}", www.url, r.RunTime));
					if(isDone && isWWWError)
					{
						Log.Info(string.Format("Error: {0}", www.error));
					}		
					if (isDone && LogLevel == NetworkLogLevel.Full && !isWWWError)
					{
						Log.Info(string.Format("JSON Response: {0}", www.text));
					}
				}
								
				// Completing before the error handler runs lets the handler read the final status
				// and response.
				r.Complete(status, responseData, LogLevel > NetworkLogLevel.Off);
				
				if (m_errorHandler != null)
				{
					m_errorHandler.HandleErrors(r);
				}
				
				// Only an unfinished, timed-out WWW is disposed, since it is still in flight;
				// returning true then drops the pair from the active list.
				if(!isDone && isTimeout) 
				{
					www.Dispose();
				}
				
				return true;
			}
			return false;
		}
		
		ConnectionConfig m_connectionConfig;
		
		private List<KeyValuePair<Request, WWW> > m_activeRequests = new List<KeyValuePair<Request, WWW> >();
		private HashAlgorithm m_hasher;
		private IRequestErrorHandler m_errorHandler;
		private RandomNumberGenerator m_random = RandomNumberGenerator.Create();
		private Predicate<KeyValuePair<Request, WWW> > m_completionCheckAndProcessPredicate;
	}
}

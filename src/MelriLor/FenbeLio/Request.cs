/*
 * Tracks one backend call from creation to completion. A Request holds the relative URL, the
 * argument map, an optional User and a completion callback, and a request manager calls Begin when
 * sending and Complete once a result is known. RequestStatus turns a JSON error object, a
 * transport error string or an HTTP status line into one Error value plus a message. Timing uses
 * Time.realtimeSinceStartup, so RunTime serves both for reporting and for a manager's timeout
 * check.
 */
namespace MelriLor.FenbeLio
{
	using UnityEngine;
	using System;
	using System.Collections.Generic;
	using System.Security.Cryptography;
	using MelriLor.Core;
	
	/// <summary>
	/// Outcome of one request: the HTTP status code, the mapped backend error and a message.
	/// Default FenbeLioError is Error.None until a constructor or header sets it.
	/// </summary>
	public class RequestStatus
	{
		public int HttpStatusCode;
		public Error FenbeLioError;
		public string Description;
		
		public RequestStatus(Error error, string description)
		{
			this.FenbeLioError = error;
			this.Description = description;
		}
		
		public RequestStatus(string description)
			:
			this(Error.Unknown, description)
		{}
		
		/// <summary>
		/// Reads the backend's error object. When the "code" lookup succeeds, a number defined in
		/// Error is kept as that value and any other number becomes Error.Unknown; when it fails,
		/// FenbeLioError keeps its default. The "message" lookup result is stored as Description
		/// either way.
		/// </summary>
		public RequestStatus(IDictionary<string, object> dict)
		{
			int error;
			if (Helpers.TryGetTypedValue<int>(dict, "code", 1000, out error))
			{
				if (Enum.IsDefined(typeof(Error), error))
				{
					this.FenbeLioError = (Error)error;
				}
				else
				{
					this.FenbeLioError = Error.Unknown;
				}
			}
			
			string description;
			Helpers.TryGetTypedValue<string>(dict, "message", out description);
			this.Description = description;
		}
		
		/// <summary>
		/// Parses the second space-separated token of an HTTP status line, so "HTTP/1.1 404 Not
		/// Found" gives HttpStatusCode 404. An unparsable token leaves the code at 0, and a line
		/// with no space changes nothing.
		/// </summary>
		public void SetStatusFromHeader(string header)
		{
			string[] headerSplit = header.Split(s_headerSplit);
			if (headerSplit.Length > 1)
			{
				int.TryParse(headerSplit[1], out HttpStatusCode);
				// If we didn't get a code from our json, grab one from the http
				// response code if it's an error. Need this both to stop invalid session
				// requests from failing silently, but also for cases like missing AWS
				// credentials, which are really HTTP errors, and not caught as such.
				if (HttpStatusCode >= 400 && this.FenbeLioError == Error.None)
				{
					this.FenbeLioError = Error.HTTPUnhandled;
				}
			}				
		}
		
		private static readonly System.Char[] s_headerSplit = new System.Char[] { ' ' };
		
		public override string ToString()
		{
			return string.Format("[RequestStatus: HttpStatusCode={0}, FenbeLioError={1}, Description={2}]", HttpStatusCode, FenbeLioError, Description);
		}		
	}
	
	public class Request
	{
		public bool VerifyMessage
		{
			get { return this.m_verifyMessage; }
			set { this.m_verifyMessage = value; }
		}
		
		public bool RequiresSession
		{
			get { return this.m_requiresSession; }
			set { this.m_requiresSession = value; }
		}
		
		public string URL
		{
			get;
			private set;
		}
		
		public RequestStatus Status
		{
			get;
			private set;
		}
		
		public bool IsComplete
		{
			get;
			private set;
		}

		public bool IsSuccessful
		{
			get
			{
				// A completed request with no status object counts as successful; any Error other
				// than None, including HTTPUnhandled taken from the status header, makes it fail.
				return IsComplete && (Status == null ||  Status.FenbeLioError == Error.None);
			}
		}
		
		public User User
		{
			get;
			private set;
		}
		
		public Single StartTime
		{
			get;
			private set;
		}
		
		public Single EndTime
		{
			get;
			private set;
		}
		
		/// <summary>
		/// Example: Begin at 10.0 s and Complete at 12.5 s gives 2.5. While still running it is the
		/// time since Begin, and before Begin both times are Single.MinValue, so it returns 0.
		/// </summary>
		public Single RunTime
		{
			get
			{
				if (EndTime > StartTime)
				{
					return EndTime - StartTime;
				}
				else if (StartTime > 0)
				{
					return (Time.realtimeSinceStartup - StartTime);
				}
				else
				{
					return 0;
				}
			}
		}
		
		public IDictionary<string, object> ResponseData
		{
			get { return m_responseData; }
		}
		
		public IDictionary<string, object> RequestData
		{
			get { return m_requestData; }
		}
		
		public Request(string url)
		{
			this.URL = url;
			this.IsComplete = false;
			this.Status = null;
			this.StartTime = Single.MinValue;
			this.EndTime = Single.MinValue;
		}
		
		public Request(string url, User user)
			:
			this(url)
		{
			this.User = user;
		}
		
		public Request(string url, Action<Request> onCompleteCallback)
			:
			this(url)
		{
			m_onCompleteCallback = onCompleteCallback;
		}
		
		
		public Request(string url, User user, Action<Request> onCompleteCallback)
			:
			this(url, user)
		{
			m_onCompleteCallback = onCompleteCallback;
		}
		
		public void SetCompleteCallback(Action<Request> onCompleteCallback)
		{
			m_onCompleteCallback = onCompleteCallback;
		}
		
		/// <summary>
		/// Adds or overwrites one argument; the manager copies these into the message it sends.
		/// </summary>
		public void SetArgument(string key, object value)
		{
			m_requestData[key] = value;
		}

		public void Begin()
		{
			StartTime = Time.realtimeSinceStartup;
		}
		
		/// <summary>
		/// Only the first call has any effect, so a second result, such as a late response after a
		/// timeout, neither overwrites the status nor fires the callback again. State is set before
		/// the callback runs, so the callback already sees IsComplete, Status and ResponseData.
		/// </summary>
		public void Complete(RequestStatus status, IDictionary<string, object> response, bool logStatus = false)
		{
			if (!IsComplete)
			{
				EndTime = Time.realtimeSinceStartup;
				Status = status;
				IsComplete = true;
				m_responseData = response;
				if (logStatus)
				{
					Log.Info(string.Format("Final request: {0}", this));
				}             				
				if (m_onCompleteCallback != null)
				{
					m_onCompleteCallback(this);
				}
			}
		}
		
		public override string ToString()
		{
			return string.Format("[Request: VerifyMessage={0}, RequiresSession={1}, URL={2}, Status={3}, IsComplete={4}, IsSuccessful={5}, User={6}, StartTime={7}, EndTime={8}, RunTime={9}]", 
				VerifyMessage, RequiresSession, URL, Status, IsComplete, IsSuccessful, User == null? -1 : User.FenbeLioID, StartTime, EndTime, RunTime);
		}
		
		
		/// <summary>
		/// Both flags default to true, so a request is hashed and expects a session unless the
		/// caller turns them off.
		/// </summary>
		private bool m_verifyMessage			= true;
		private bool m_requiresSession			= true;
		
		private Action<Request> m_onCompleteCallback;
		private Dictionary<string, object> m_requestData = new Dictionary<string, object>();
		private IDictionary<string, object> m_responseData;
	}
}

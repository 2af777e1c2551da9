/*
 * Requests Cognito credentials for the signed-in user from "/aws/login" and parses the reply into
 * a CognitoAuthDetails. Start must run first, because it fetches the UserService that
 * LoginToCognito needs. LoginToCognito builds the request, wraps it in an async operation and
 * sends it. OnLoginFinished then completes that operation and invokes the optional callback with
 * the parsed details and the request status.
 */
using System;
using System.Collections.Generic;

namespace MelriLor.FenbeLio.Services
{
	public class AWSServicesService : OnlineService
	{
		private UserService m_userService;

		public class CognitoAuthDetails
		{
			public string IdentityID { get; private set; }
			public string Token      { get; private set; }
			public string RoleARN    { get; private set; }

			/// <summary>
			/// Returns null unless "aws_creds" holds a dictionary with "IdentityId" and "Token" and
			/// the top level holds "aws_role_arn". The &amp;&amp; chain stops at the first missing
			/// value, so a partly filled object is never returned.
			/// </summary>
			public static CognitoAuthDetails CreateFromDataTree(IDictionary<string, object> dataTree)
			{
				string identityId;
				string token;
				string roleARN;
				IDictionary<string, object> awsCredsDataTree;
				if (dataTree.TryGetTypedValue("aws_creds", out awsCredsDataTree) &&
				    awsCredsDataTree.TryGetTypedValue("IdentityId", out identityId) &&
				    awsCredsDataTree.TryGetTypedValue("Token", out token) &&
				    dataTree.TryGetTypedValue("aws_role_arn", out roleARN))
				{
					var newCognitoAuthDetails = new CognitoAuthDetails();
					newCognitoAuthDetails.IdentityID = identityId;
					newCognitoAuthDetails.Token = token;
					newCognitoAuthDetails.RoleARN = roleARN;
					return newCognitoAuthDetails;
				}
				return null;
			}

			public override string ToString()
			{
				return string.Format("[CognitoAuthDetails: IdentityID={0}, Token={1}, RoleARN={2}]", IdentityID, Token, RoleARN);
			}
		}

		public AWSServicesService()
		{
		}

		public override void Start (IRequestManager requestManager, IOnlineServiceManager serviceManager)
		{
			base.Start (requestManager, serviceManager);
			m_userService = serviceManager.GetService<UserService>();
		}

		public AsyncFenbeLioOperation<CognitoAuthDetails> LoginToCognito(Action<CognitoAuthDetails, RequestStatus> onLoggedIn = null)
		{
			// Returns null instead of an operation when Start has not run or no user is
			// authenticated, so callers must null-check the result.
			if (m_userService == null || m_userService.IsCurrentUserAuthenticated == false)
				return null;

			var request = new Request("/aws/login", m_userService.CurrentUser);
			var op = new AsyncFenbeLioOperation<CognitoAuthDetails>(request);
			// The lambda captures op, so the handler completes the same operation that is returned
			// to the caller.
			request.SetCompleteCallback((Request r) => OnLoginFinished(r, op, onLoggedIn));
			m_requestManager.SendRequest(request);
			return op;
		}

		private void OnLoginFinished(Request request, AsyncFenbeLioOperation<CognitoAuthDetails> op, Action<CognitoAuthDetails, RequestStatus> onLoggedIn)
		{
			CognitoAuthDetails cognitoAuthDetails = null;
			if (request.IsSuccessful)
			{
				cognitoAuthDetails = CognitoAuthDetails.CreateFromDataTree(request.ResponseData);
			}

			// On a failed request or an incomplete reply, both the operation and the callback get
			// null; the callback also receives request.Status so a failure can be told apart from
			// a bad reply.
			op.Complete(cognitoAuthDetails);
			if (onLoggedIn != null)
				onLoggedIn.Invoke(cognitoAuthDetails, request.Status);
		}
	}
}

/*
 * Connects Facebook login to the auth-service layer: login invalidations from the manager become
 * auth invalidations, and each completed login reports state and token to the caller.
 */
using Facebook.Unity;
using MelriLor.FenbeLio.AppIntegration;
using MelriLor.Social;
using UnityEngine;

public class FacebookAuthHandler : AuthServiceHandler
{
	public void Start()
	{
		FacebookManager.Instance.LoginInvalidated += InvokeAuthInvalidated;
	}

	public override void AuthenticateUser (bool presentUi, Authenticated onAuth)
	{
		FacebookManager.Instance.Login((FacebookRequest fbReq) =>
		{
			OnAuthed(fbReq, onAuth);
		});
	}

	public override string AuthServiceName {
		get {
			return "facebook";
		}
	}

	/// <summary>
	/// Reads login state when the callback runs; the token is null without a current access token.
	/// </summary>
	private void OnAuthed(FacebookRequest request, Authenticated onAuth)
	{
		//this request requires its own, because we need immediate
		//11th hour info from here
		onAuth.Invoke(FB.IsLoggedIn,
			AccessToken.CurrentAccessToken == null ? null : AccessToken.CurrentAccessToken.TokenString);
	}
}

using AWSCallbackHelpers;
using MelriLor.FenbeLio.Net;
using MelriLor.FenbeLio.Services;
using MelriLor.FenbeLio.AppIntegration;
using UnityEngine;

namespace MelriLor.FenbeLio.Tasks
{
	public class UserAttachServiceTask : UserLoginTaskBase
	{
		protected override void DoLoginAction (UserService.UserServiceCallback callback, string service, string token)
		{
			var userService = CoreObjectManager.ServiceManager.GetService<UserService>();
			userService.AttachService(callback, service, token);
		}
	}

	/// <summary>
	/// Authenticates through the provider named by the "service" metadata. If that is missing, it
	/// falls back to the stored user's primary service. On success it publishes the token for the
	/// next login task.
	/// </summary>
	public class UserAuthTask : ServerTask
	{
		private User m_targetUser = null;
		private string m_service = string.Empty;
		private string m_token = string.Empty;

		//pull the user object out of the metadata, if it's there
		//err, if the metadata is there.
		public override void Start(ServerTaskMachine runner)
		{
			base.Start(runner);

			runner.MachineMetaData.TryGetTypedValue<User>("user", out m_targetUser);
			runner.MachineMetaData.TryGetTypedValue<string>("service", out m_service);

			// The service written back here is the one a later login task reads together with the
			// token.
			if (m_targetUser != null && string.IsNullOrEmpty(m_service))
			{
				m_service = m_targetUser.PrimaryAuthService.Type;
				runner.MachineMetaData["service"] = m_service;
			}

			AuthServiceHandler authService = AuthServiceManager.Instance.GetAuthService(m_service);
			// An unknown or empty service name fails at once, with no provider call.
			if (authService == null)
			{
				CurrentState = State.Failure;
			}
			else
			{
				authService.AuthenticateUser(true, OnAuthenticated);
			}
		}

		public override void Finish(ServerTaskMachine runner)
		{
			base.Finish (runner);
			// Writes the token only on success, so a failed auth leaves any earlier token in the
			// metadata untouched.
			if (!string.IsNullOrEmpty(m_token))
			{
				runner.MachineMetaData["token"] = m_token;
			}
		}

		private void OnAuthenticated(bool success, string token)
		{
			if (success && !string.IsNullOrEmpty(token))
			{
				//if this user is a Guid-based user, rather than an authenticated
				//user, we use the token stored with that user
				if (m_targetUser != null && m_targetUser.PrimaryAuthService.Type == "guid")
				{
					token = m_targetUser.PrimaryAuthService.Token;
				}

				m_token = token;
				CurrentState = State.Success;
			}
			else
			{
				CurrentState = State.Failure;
			}
		}
	}

	/// <summary>
	/// Make sure that we've got a FenbeLio user at the critical Userful Time
	/// at player auto login.
	/// </summary>
	public class UserGetUserForAutoLoginTask : ServerTask
	{
		private User m_storedUser = null;
		private RequestStatus m_requestStatus = null;

		public override void Start(ServerTaskMachine runner)
		{
			base.Start(runner);

			// Reuses a user already in the metadata and succeeds at once. Otherwise it waits for
			// the server to create an anonymous user.
			if (runner.MachineMetaData.TryGetTypedValue("user", out m_storedUser)
				&& m_storedUser != null)
			{
				CurrentState = State.Success;
				return;
			}

			//if we don't have a user, we'll create a temporary one
			var userService = CoreObjectManager.ServiceManager.GetService<UserService>();
			userService.CreateAnonymousUser(OnAnonymousUserCreated);
		}

		public override void Finish(ServerTaskMachine runner)
		{
			base.Finish (runner);

			// Copies the status even on success, so the status of an earlier step is overwritten.
			runner.RelevantRequestStatus = m_requestStatus;
			if (m_storedUser != null)
			{
				// Publishes user, service and token together, which is the set
				// UserLoginTaskBase.Start needs.
				runner.MachineMetaData["user"] = m_storedUser;
				runner.MachineMetaData["service"] = m_storedUser.PrimaryAuthService.Type;
				runner.MachineMetaData["token"] = m_storedUser.PrimaryAuthService.Token;
			}
		}

		private void OnAnonymousUserCreated(bool success, User newUser, RequestStatus error)
		{
			if (success)
			{
				m_storedUser = newUser;
			}
			m_requestStatus = error;
			CurrentState = success ? State.Success : State.Failure;
		}
	}

	public class UserIsAnonymousUserLoggedIn : ServerTask
	{
		public override void Start(ServerTaskMachine runner)
		{
			base.Start(runner);

			var userService = CoreObjectManager.ServiceManager.GetService<UserService>();
			// Succeeds only when someone is signed in and that user is anonymous. It fails with no
			// user, or with an authenticated non-anonymous user.
			bool isLoggedIn = userService.IsCurrentUserAuthenticated
				&& userService.CurrentUser.IsAnonymous;
			CurrentState = isLoggedIn ? State.Success : State.Failure;
		}
	}

	/// <summary>
	/// Checks to make sure that the previous login failure was a bad auth token.
	/// </summary>
	public class UserLoginCheckTokenFailureTask : ServerTask
	{
		public override void Start (ServerTaskMachine runner)
		{
			base.Start (runner);

			// Only a bad Facebook or Google token counts as a recoverable failure. Any other error
			// ends the chain.
			if (runner.RelevantRequestStatus != null
			    && (runner.RelevantRequestStatus.FenbeLioError == Error.InvalidFacebookToken
			    || runner.RelevantRequestStatus.FenbeLioError == Error.InvalidGoogleToken))
			{
				CurrentState = State.Success;
			}
			else
			{
				CurrentState = State.Failure;
			}
		}
	}

	public class UserLoginCreateAuthenticatedUserTask : UserLoginTaskBase
	{
		protected override void DoLoginAction (UserService.UserServiceCallback callback, string service, string token)
		{
			var userService = CoreObjectManager.ServiceManager.GetService<UserService>();
			userService.CreateAuthenticatedUser(callback, service, token);
		}
	}

	public class UserLoginTask : UserLoginTaskBase
	{
		protected override void DoLoginAction (UserService.UserServiceCallback callback, string service, string token)
		{
			var userService = CoreObjectManager.ServiceManager.GetService<UserService>();
			userService.Login(callback, service, token);
		}
	}

	/// <summary>
	/// Shared flow for server calls keyed by a service and token from the metadata. Subclasses
	/// supply only the call, and the result lands in "user" and RelevantRequestStatus.
	/// </summary>
	public abstract class UserLoginTaskBase : ServerTask
	{
		protected User m_targetUser = null;
		protected RequestStatus m_requestStatus = null;

		protected abstract void DoLoginAction(UserService.UserServiceCallback callback, string service, string token);
		protected string m_service = string.Empty;

		public override void Start(ServerTaskMachine runner)
		{
			base.Start (runner);

			string token;

			runner.MachineMetaData.TryGetTypedValue<string>("token", out token);
			runner.MachineMetaData.TryGetTypedValue<string>("service", out m_service);

			//first try to login
			if (!string.IsNullOrEmpty(token) && !string.IsNullOrEmpty(m_service))
			{
				DoLoginAction(OnCompleted, m_service, token);
			}
			else
			{
				CurrentState = State.Failure;
			}
		}

		public override void Finish(ServerTaskMachine runner)
		{
			base.Finish (runner);
			//we always update the metadata even if failure so that the next task
			//can see it w/out loss
			runner.RelevantRequestStatus = m_requestStatus;
			if (m_targetUser != null)
			{
				runner.MachineMetaData["user"] = m_targetUser;
			}
		}

		protected void OnCompleted(bool success, User user, RequestStatus error)
		{
			if (success)
			{
				CurrentState = State.Success;
				m_targetUser = user;
			}
			else
			{
				// The error is kept only on failure. On success m_requestStatus stays null, and
				// Finish clears the runner's status.
				m_requestStatus = error;
				CurrentState = State.Failure;
			}
		}

	}

	/// <summary>
	/// Builds server task machines related to user tasks
	/// </summary>
	public static class UserLoginTaskMachineFactory
	{
		/// <summary>
		/// Gets or creates a user and logs in. If that login fails with a bad social token, it
		/// re-authenticates with the provider and logs in once more.
		/// </summary>
		public static ServerTaskMachine CreateAutoLogin()
		{
			var machine = new ServerTaskMachine();

			var getUser = new UserGetUserForAutoLoginTask();
			var loginTask = new UserLoginTask();
			var checkFailure = new UserLoginCheckTokenFailureTask();
			var authTask = new UserAuthTask();
			var reLogin = new UserLoginTask();

			machine.AddServerTasks(getUser, authTask, loginTask, checkFailure, reLogin);

			machine.LinkServerTask(getUser, loginTask);
			// Login success ends the chain. Only failure goes on to check the token error.
			machine.LinkServerTask(loginTask, null, checkFailure);
			machine.LinkServerTask(checkFailure, authTask);
			machine.LinkServerTask(authTask, reLogin);

			return machine;
		}

		public static ServerTaskMachine CreateAutoLoginNoReAuth()
		{
			var machine = new ServerTaskMachine();

			// Same as auto login but a failed login ends the chain with no provider re-auth.
			machine.AddLinearSuccessServerTasks(new UserGetUserForAutoLoginTask(),
				new UserLoginTask());

			return machine;
		}

		public static ServerTaskMachine CreateUpgrade()
		{
			var machine = new ServerTaskMachine();

			// Requires a signed-in anonymous user, authenticates with a provider, then upgrades
			// that account in place.
			machine.AddLinearSuccessServerTasks(new UserIsAnonymousUserLoggedIn(),
				new UserAuthTask(),
				new UserUpgradeUserTask());

			return machine;
		}

		public static ServerTaskMachine CreateAttach()
		{
			var machine = new ServerTaskMachine();

			machine.AddLinearSuccessServerTasks(new UserAuthTask(),
				new UserAttachServiceTask());

			return machine;
		}

		public static ServerTaskMachine CreateSimpleLogin()
		{
			var machine = new ServerTaskMachine();

			machine.AddLinearSuccessServerTasks(new UserAuthTask(),
				new UserLoginTask());

			return machine;
		}

		/// <summary>
		/// This is a compound state machine, however the 'sign in with'
		/// flow has a lot of user interaction, so will break out the appropriate
		/// tasks and use this to organize logic.
		/// </summary>
		/// <returns>The sign in with.</returns>
		public static ServerTaskMachine CreateSignInWith()
		{
			var machine = new ServerTaskMachine();

			var authTask = new UserAuthTask();
			var loginTask1 = new UserLoginTask();
			var isAnonLogged = new UserIsAnonymousUserLoggedIn();
			var upgrade = new UserUpgradeUserTask();
			var upgradeCheckFailure = new UserLoginCreateAuthenticatedUserTask();
			var loginTask2 = new UserLoginTask();

			//basic flow: authenticate, login
			//if that fails...?
			//	if there is no current user, create user
			//	if there currently is an anonymous user,
			//		upgrade anonymous / create user
			//if that fails...?
			//	that's an error :(
			machine.AddServerTasks(authTask, loginTask1, isAnonLogged
				, upgrade, upgradeCheckFailure, loginTask2);
			// Provider auth, then login. If login fails, an anonymous session is upgraded; with no
			// anonymous session, a new authenticated user is created and logged in.
			machine.LinkServerTask(authTask, loginTask1);
			machine.LinkServerTask(loginTask1, null, isAnonLogged);
			machine.LinkServerTask(isAnonLogged, upgrade, upgradeCheckFailure);
			machine.LinkServerTask(upgradeCheckFailure, loginTask2);

			return machine;
		}
	}

	public class UserUpgradeUserTask : UserLoginTaskBase
	{
		protected override void DoLoginAction (UserService.UserServiceCallback callback, string service, string token)
		{
			var userService = CoreObjectManager.ServiceManager.GetService<UserService>();
			userService.UpgradeUser(callback, service, token);
		}
	}
}

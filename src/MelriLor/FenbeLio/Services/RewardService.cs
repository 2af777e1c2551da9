/*
 * RewardService sends reward claim and create requests to the server as the current user and turns
 * each response into a result. Each public method builds a request, hooks a completion handler and
 * sends the request; the handler first completes the returned operation and then invokes the
 * optional callback. m_userService is assigned only in Start, so Start must run before either
 * call.
 */
using System;
using System.Collections.Generic;

namespace MelriLor.FenbeLio.Services
{
	public class RewardService : OnlineService
	{
		UserService m_userService;

		public override void Start(IRequestManager requestManager, IOnlineServiceManager serviceManager)
		{
			base.Start(requestManager, serviceManager);
			m_userService = serviceManager.GetService<UserService>();
		}

		#region Server Methods

		public AsyncFenbeLioOperation<RewardClaimedData> ClaimReward(string guid, Action<RequestStatus, Reward> onRewardClaimed = null)
		{
			Request request = new Request("/reward/award", m_userService.CurrentUser);
			AsyncFenbeLioOperation<RewardClaimedData> op = new AsyncFenbeLioOperation<RewardClaimedData>(request);

			request.SetArgument("guid", guid);
			request.SetCompleteCallback(req => OnRewardClaimed(req, op, onRewardClaimed));
			m_requestManager.SendRequest(request);

			return op;
		}

		public AsyncFenbeLioOperation<string> CreateReward(long userId, int amount, int rewardItemType, object rewardData, Action<bool, string> onRewardCreated = null)
		{
			Request request = new Request("/reward/create", m_userService.CurrentUser);
			AsyncFenbeLioOperation<string> op = new AsyncFenbeLioOperation<string>(request);

			request.SetArgument("reward", new Dictionary<string, object> 
			{ 
				{"user", userId},
				{"amount", amount}, 
				{"item", rewardItemType}, 
				{"data", rewardData} 
			});

			request.SetCompleteCallback(req => OnRewardCreated(req, op, onRewardCreated));
			m_requestManager.SendRequest(request);

			return op;
		}

		#endregion

		#region Completion Handlers

		void OnRewardClaimed(Request request, AsyncFenbeLioOperation<RewardClaimedData> op, Action<RequestStatus, Reward> onRewardClaimed)
		{
			// A failed request yields a null Reward, and the request status is passed on alongside
			// it.
			Reward reward = request.IsSuccessful ? Reward.CreateFromDataTree(request.ResponseData) : null;
			op.Complete(new RewardClaimedData { Reward = reward, RequestStatus = request.Status });

			if(onRewardClaimed != null)
			{
				onRewardClaimed(request.Status, reward);
			}
		}

		void OnRewardCreated(Request request, AsyncFenbeLioOperation<string> op, Action<bool, string> onRewardCreated)
		{
			// When the request fails, guid keeps this initial value; on success it holds whatever
			// the guid lookup produced, and the callback still reports success from the request
			// alone.
			string guid = string.Empty;

			if(request.IsSuccessful)
			{
				Helpers.TryGetTypedValue<string>(request.ResponseData, "guid", out guid);
			}

			op.Complete(guid);

			if(onRewardCreated != null)
			{
				onRewardCreated(request.IsSuccessful, guid);
			}
		}

		#endregion

		/// <summary>
		/// Result of ClaimReward: the parsed reward, null on failure, and the request status.
		/// </summary>
		public class RewardClaimedData
		{
			public Reward Reward;
			public RequestStatus RequestStatus;
		}
	}
}

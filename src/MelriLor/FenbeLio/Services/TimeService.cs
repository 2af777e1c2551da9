using System;

using MelriLor.Core;

namespace MelriLor.FenbeLio.Services
{
	/// <summary>
	/// Handles time synchronisation with servers.
	/// </summary>
	public class TimeService : OnlineService
	{
		public event Action<bool, long> Synchronised;

		public long LastServerTimeRaw { get; private set; }

		public DateTime LastServerTime
		{
			get { return Helpers.EpochTimeToUTCTime(LastServerTimeRaw); }
		}

		public Reliability ServerTimeReliability { get; private set; }

		/// <summary>
		/// Local UTC seconds since the epoch plus the stored offset; for example a local clock of
		/// 1000 with an offset of 30 gives 1030.
		/// </summary>
		public long ComputedCurrentServerTimeRaw
		{
			get { return (long)(LocalToServerOffsetRaw + (DateTime.UtcNow - Helpers.EpochTimeStamp).TotalSeconds); }
		}

		public DateTime ComputedCurrentServerTime
		{
			get { return Helpers.EpochTimeToUTCTime(ComputedCurrentServerTimeRaw); }
		}

		public long LocalToServerOffsetRaw { get; private set; }

		public TimeSpan LocalToServerOffset
		{
			get { return TimeSpan.FromSeconds(LocalToServerOffsetRaw); }
		}

		public override void Start(IRequestManager requestManager, IOnlineServiceManager serviceManager)
		{
			base.Start(requestManager, serviceManager);

			// Both values restart at zero, so until the first sync the computed server time equals
			// the local clock.
			LastServerTimeRaw = 0;
			LocalToServerOffsetRaw = 0;

			// Pausing or losing the network lowers reliability and resuming triggers a resync;
			// both handlers stay subscribed for the life of the service.
			Application.ApplicationPaused += OnApplicationPaused;
			NetworkState.NetworkStateChanged += OnNetworkStateChanged;
		}

		/// <summary>
		/// Synchronises the time for this service with respect to the server time.
		/// </summary>
		/// <param name="force">Forces a server sync even if the time is already reliable.</param>
		public void Synchronise(bool force = false)
		{
			// if the time is reliable and we're not forcing an update, return.
			if(!force && ServerTimeReliability == Reliability.TimeReliable) { return; }

			Request request = new Request("/time");
			// Time can be fetched before any login because no session is needed.
			request.RequiresSession = false;
			request.SetCompleteCallback(OnSyncCompleted);
			m_requestManager.SendRequest(request);
		}

		void OnSyncCompleted(Request request)
		{
			if(!request.IsSuccessful)
			{
				// only update the reliability if it is higher than a disconnected timer state
				if(ServerTimeReliability > Reliability.TimeUnreliableDisconnected)
				{
					ServerTimeReliability = Reliability.TimeUnreliableDisconnected;
				}

				if(Synchronised != null)
				{
					Synchronised(false, 0);
				}

				return;
			}

			long utcTime;
			if(!Helpers.TryGetTypedValue<long>(request.ResponseData, "utc", out utcTime))
			{
				// only update the reliability if it is higher than a disconnected timer state
				if(ServerTimeReliability > Reliability.TimeUnreliableDisconnected)
				{
					ServerTimeReliability = Reliability.TimeUnreliableDisconnected;
				}

				// notify failure
				if(Synchronised != null)
				{
					Synchronised(false, 0);
				}

				return;
			}

			// compute the offset to apply to the local clock
			LastServerTimeRaw = utcTime;
			// The offset is truncated to whole seconds; a server time of 1030 read when the local
			// clock shows 1000 gives 30.
			LocalToServerOffsetRaw = (long)(LastServerTime - DateTime.UtcNow).TotalSeconds;
			ServerTimeReliability = Reliability.TimeReliable;

			// notify success
			if(Synchronised != null)
			{
				Synchronised(true, LastServerTimeRaw);
			}
		}

		void OnApplicationPaused(bool paused)
		{
			// the device could be put to sleep or have the clock manipulated.
			if(ServerTimeReliability > Reliability.TimeUnreliableLostFocus)
			{
				ServerTimeReliability = Reliability.TimeUnreliableLostFocus;
			}

			// resumed, so resync
			if(!paused)
			{
				Synchronise(false);
			}
		}

		void OnNetworkStateChanged(NetworkState.Status state)
		{
			// check network state to see what synchronisation type we can get
			if(state == NetworkState.Status.Offline && ServerTimeReliability > Reliability.TimeUnreliableDisconnected)
			{
				ServerTimeReliability = Reliability.TimeUnreliableDisconnected;
			}

			// if we are online, sync
			if(state != NetworkState.Status.Offline)
			{
				Synchronise(false);
			}
		}

		/// <summary>
		/// Describes the reliability of the server time.
		/// </summary>
		public enum Reliability
		{
			/// <summary>
			/// There is no timekeeping for this device/service.
			/// </summary>
			NoTime = 0,

			/// <summary>
			/// The device could not reach the server, so timekeeping may be wrong.
			/// </summary>
			TimeUnreliableDisconnected = 1,

			/// <summary>
			/// The focus was lost in the app, so timer keeping may be wrong.
			/// </summary>
			TimeUnreliableLostFocus = 2,

			/// <summary>
			/// Time is reliable.
			/// </summary>
			TimeReliable = 3
		}
	}
}

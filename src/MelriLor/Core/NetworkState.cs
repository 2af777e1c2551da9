using System;
#if UNITY_WEBPLAYER
#endif
using MelriLor.Core.Platform;
using UnityEngine;
using UnityEngine.Events;

namespace MelriLor.Core
{
	/// <summary>
	/// Network state. Singleton which can be queried for the (estimated) network state.
	/// </summary>
	public class NetworkState : SingletonBehaviour<NetworkState>
	{
		public enum Status
		{
			Offline,
			Online,
		}

		Status m_currentState;
		INetworkConnectivity m_networkConnectivity;

		public static event System.Action<Status> NetworkStateChanged
		{
			add { SingletonBehaviour<NetworkState>.Instance.m_networkStateChanged += value; }
			remove { SingletonBehaviour<NetworkState>.Instance.m_networkStateChanged -= value; }
		}
		event System.Action<Status> m_networkStateChanged;
		
		void Awake()
		{
#if UNITY_ANDROID
			m_networkConnectivity = new NetworkConnectivity_Android();
#else
			m_networkConnectivity = new NetworkConnectivity_Stub();
#endif
			m_networkConnectivity.Start(gameObject.name);
			SetNetworkState(m_networkConnectivity.GetNetworkState());
		}

		void OnNetworkConnectivityChanged(string message)
		{
			bool isConnected = false;

			if (!bool.TryParse (message, out isConnected)) 
			{
				isConnected = false;
			}

			SetNetworkState (isConnected ? Status.Online : Status.Offline);
		}

		void SetNetworkState(Status state)
		{
			if (m_currentState != state)
			{
				Log.Debug("Core: Network State Changed - " + state.ToString());
				m_currentState = state;

				if (m_networkStateChanged != null)
				{
					m_networkStateChanged(CurrentState);
				}
			}
		}

		public static Status CurrentState
		{
			get
			{
				return SingletonBehaviour<NetworkState>.Instance.m_currentState;
			}
        }
    }
}

using System;
using UnityEngine;

namespace MelriLor.Core
{
	/// <summary>
	/// Passes the player's pause and resume on to whoever listens: a hidden object is created on
	/// the first subscription to receive OnApplicationPause.
	/// </summary>
	public class Application : SingletonBehaviour<Application>
	{
		static event Action<bool> s_applicationPaused;

		public static event Action<bool> ApplicationPaused
		{
			add { var instance = Instance; s_applicationPaused += value; }
			remove { s_applicationPaused -= value; }
		}

		void OnApplicationPause(bool paused)
		{
			if (s_applicationPaused != null)
			{
				s_applicationPaused(paused);
			}
		}
	}
}

/*
 * A Unity ScriptableObject listing which service and version pairs are selected, with
 * ServiceVersion serving as the key type that ServiceFactory uses to pick constructors.
 */
using System;
using UnityEngine;

namespace MelriLor.FenbeLio
{
	public class ServiceVersionConfig : ScriptableObject
	{
		public ServiceVersionConfig()
		{}
		
		/// <summary>
		/// Equality needs both strings to match exactly; the hash comes from the "Service_Version"
		/// text, so equal pairs always hash alike.
		/// </summary>
		[Serializable]
		public struct ServiceVersion : IEquatable<ServiceVersionConfig.ServiceVersion>
		{
			public string Service;
			public string Version;

			public bool Equals (ServiceVersionConfig.ServiceVersion other)
			{
				return other.Service == Service && other.Version == Version;
			}

			public override int GetHashCode ()
			{
				return string.Format("{0}_{1}", Service, Version).GetHashCode();
			}
			
			public override bool Equals (object obj)
			{
				return obj is ServiceVersion && this.Equals((ServiceVersion)obj);
			}
		}


		/// <summary>
		/// Starts as an empty array rather than null, so an unedited config selects nothing.
		/// </summary>
		public ServiceVersionConfig.ServiceVersion[] SelectedServices = new ServiceVersionConfig.ServiceVersion[0];	
		
		/// <summary>
		/// Each get creates a new ScriptableObject; it selects Messaging 1.0 and does not list
		/// LimitedTimeEvent, which the factory also knows.
		/// </summary>
		public static ServiceVersionConfig DefaultConfig
		{
			get
			{
				ServiceVersionConfig config = ScriptableObject.CreateInstance<ServiceVersionConfig>();
				config.SelectedServices = new ServiceVersionConfig.ServiceVersion[]
				{
					new ServiceVersionConfig.ServiceVersion{Service = "User", Version = "1.0"},
					new ServiceVersionConfig.ServiceVersion{Service = "Time", Version = "1.0"},
					new ServiceVersionConfig.ServiceVersion{Service = "Leaderboard", Version = "1.0"},
					new ServiceVersionConfig.ServiceVersion{Service = "Reward", Version = "1.0"},
					new ServiceVersionConfig.ServiceVersion{Service = "RemoteConfig", Version = "1.0"},
					new ServiceVersionConfig.ServiceVersion{Service = "PublicUserState", Version = "1.0"},
					new ServiceVersionConfig.ServiceVersion{Service = "PrivateUserState", Version = "1.0"},
					new ServiceVersionConfig.ServiceVersion{Service = "Device", Version = "1.0"},
					new ServiceVersionConfig.ServiceVersion{Service = "Blob", Version = "1.0"},		
					new ServiceVersionConfig.ServiceVersion{Service = "AWSServices", Version = "1.0"},
					new ServiceVersionConfig.ServiceVersion{Service = "Messaging", Version = "1.0"},
				};
							
				return config;
			}
		}
	}
}

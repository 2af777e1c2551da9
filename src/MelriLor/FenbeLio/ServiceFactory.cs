/*
 * Maps a service name and version pair to a delegate that builds the matching OnlineService, with
 * one shared factory created lazily on first access of Instance. The constructor seeds the
 * built-in services, RegisterServiceConstructor adds or replaces entries, and ConstructService
 * looks a pair up and builds a fresh object on each call. Lookups rely on ServiceVersion comparing
 * both strings, so "Messaging" "1.0" and "1.1" are separate entries.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using MelriLor.Core;

namespace MelriLor.FenbeLio
{
	public class ServiceFactory
	{	
		public ServiceFactory()
		{
			// Messaging is the only service with two versions here: 1.0 builds the type in the
			// Deprecated.V1 namespace and 1.1 builds the current one.
			m_constructors = new Dictionary<ServiceVersionConfig.ServiceVersion, Func<OnlineService> >()
			{				
					{ new ServiceVersionConfig.ServiceVersion{Service = "User", Version = "1.0"}, () => new Services.UserService()},
					{ new ServiceVersionConfig.ServiceVersion{Service = "Time", Version = "1.0"}, () => new Services.TimeService()},				
					{ new ServiceVersionConfig.ServiceVersion{Service = "Leaderboard", Version = "1.0"}, () => new Services.LeaderboardService()},
					{ new ServiceVersionConfig.ServiceVersion{Service = "Reward", Version = "1.0"}, () => new Services.RewardService()},
					{ new ServiceVersionConfig.ServiceVersion{Service = "RemoteConfig", Version = "1.0"}, () => new Services.RemoteConfigService()},	
					{ new ServiceVersionConfig.ServiceVersion{Service = "PublicUserState", Version = "1.0"}, () => new Services.PublicUserStateService()},
					{ new ServiceVersionConfig.ServiceVersion{Service = "PrivateUserState", Version = "1.0"}, () => new Services.PrivateUserStateService()},
					{ new ServiceVersionConfig.ServiceVersion{Service = "Device", Version = "1.0"}, () => new Services.DeviceService()},
					{ new ServiceVersionConfig.ServiceVersion{Service = "Blob", Version = "1.0"}, () => new Services.BlobService()},		
					{ new ServiceVersionConfig.ServiceVersion{Service = "AWSServices", Version = "1.0"}, () => new Services.AWSServicesService()},
					{ new ServiceVersionConfig.ServiceVersion{Service = "Messaging", Version = "1.0"}, () => new Services.Deprecated.V1.MessagingService()},
					{ new ServiceVersionConfig.ServiceVersion{Service = "Messaging", Version = "1.1"}, () => new Services.MessagingService()},
					{ new ServiceVersionConfig.ServiceVersion{Service = "LimitedTimeEvent", Version = "1.0"}, () => new Services.LimitedTimeEventService()},
			};
		}
		
		public static ServiceFactory Instance
		{
			get
			{
				if (s_instance == null)
				{
					s_instance = new ServiceFactory();
				}
				return s_instance;
			}
		}
		
		/// <summary>
		/// An existing key is overwritten, so a registration can replace a built-in service.
		/// </summary>
		public void RegisterServiceConstructor(ServiceVersionConfig.ServiceVersion key, Func<OnlineService> cTor)
		{
			m_constructors[key] = cTor;
		}
		
		public OnlineService ConstructService(string serviceName, string version)
		{
			return ConstructService(new ServiceVersionConfig.ServiceVersion{Service = serviceName, Version = version});
		}
		
		/// <summary>
		/// Returns null when the pair is not registered, for example a mistyped version string;
		/// each hit calls the delegate again, so callers get a new service every time.
		/// </summary>
		public OnlineService ConstructService(ServiceVersionConfig.ServiceVersion key)
		{
			Func<OnlineService> constructor;
			if (m_constructors.TryGetValue(key, out constructor))
			{
				return constructor();
			}
			return null;
		}
		
		private static ServiceFactory s_instance;
		private Dictionary<ServiceVersionConfig.ServiceVersion, Func<OnlineService> > m_constructors;
	}
}

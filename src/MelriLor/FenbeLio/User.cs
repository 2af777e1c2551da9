/*
 * Holds an account returned by the backend: User.Load fills the ID, name, alias, hasapp flag and a
 * list of UserAuthService entries from a parsed dictionary, while the three-argument constructor
 * builds a local user around one auth service. SessionID is set from outside and decides
 * IsAuthenticated, and the primary auth service's type decides IsAnonymous.
 */
using System;
using System.Collections.Generic;

namespace MelriLor.FenbeLio
{
	public class UserAuthService
	{
		public string Type;
		public string ID;
		public string Token;
		
		public UserAuthService()
		{}
		
		/// <summary>
		/// Fails only when "type" or "id" is missing; "token" is optional, and any value that is
		/// not a string is stored as null.
		/// </summary>
		public bool LoadFromDictionary(IDictionary<string, object> dataTree)
		{
			object type;
			object id;
			if (!dataTree.TryGetValue("type", out type) || !dataTree.TryGetValue("id", out id))
			{
				return false;
			}
			
			object token;
			dataTree.TryGetValue("token", out token);
			
			this.Type = type as string;
			this.ID = id as string;
			this.Token = token as string;
			
			return true;
		}
	}

	public class User
	{
		public User()
		{
			this.FenbeLioID = 0;
			this.Alias = string.Empty;
			this.Name = string.Empty;
			this.SessionID = string.Empty;		
			this.PrimaryAuthService = null;
			this.HasApp = false;
		}
		
		/// <summary>
		/// The given service becomes both the only entry and the primary one.
		/// </summary>
		public User(string authService, string authId, string authToken) 
			: this()
		{
			m_authServices.Add(new UserAuthService{ ID = authId, Type = authService, Token = authToken});
			this.PrimaryAuthService = m_authServices[0];			
		}
		
		public bool IsAuthenticated
		{
			get { return !string.IsNullOrEmpty(SessionID); }
		}

		public bool IsAnonymous
		{
			get { return this.PrimaryAuthService != null && this.PrimaryAuthService.Type == "guid"; }
		}
		
		public Int64 FenbeLioID
		{
			get;
			private set;
		}		
		
		public String Alias
		{
			get;
			set;
		}
		
		public String Name
		{
			get;
			private set;
		}
		
		public String SessionID
		{
			get;
			set;
		}
		
		public bool HasApp
		{
			get;
			private set;
		}
		
		public UserAuthService PrimaryAuthService
		{
			get;
			private set;
		}
		
		public List<UserAuthService> AllAuthServices
		{
			get { return m_authServices; }
		}
		
		// returns true if it loads successfully
		public bool Load(IDictionary<string,object> dataTree)
		{
			long fenbelioId;
			string alias, name;
			// A missing id, name or alias returns false before anything is assigned, so the user
			// keeps its previous state.
			if (!Helpers.TryGetTypedValue<long>(dataTree, "id", out fenbelioId) || 
			    !Helpers.TryGetTypedValue<string>(dataTree, "name", out name) || 
			    !Helpers.TryGetTypedValue<string>(dataTree, "alias", out alias))
			{
				return false;
			}
			
			bool hasApp;
			Helpers.TryGetTypedValue<bool>(dataTree, "hasapp", false, out hasApp);
			
			IList<object> servicesArr = null;
			var authServices = new List<UserAuthService>();
			UserAuthService primaryAuthService = null;
			if (Helpers.TryGetTypedValue<IList<object> >(dataTree, "services", out servicesArr))
			{
				for (int i = 0; i < servicesArr.Count; ++i)
				{
					// Entries that are not dictionaries are skipped, but a dictionary missing type
					// or id aborts the whole load with nothing changed.
					var servicesDict = servicesArr[i] as IDictionary<string, object>;
					if (servicesDict != null)
					{
						var service = new UserAuthService();
						if (!service.LoadFromDictionary(servicesDict))
						{
							return false;
						}
						
						// Only the presence of the "primary" key counts, not its value; if several
						// entries carry it, the last one wins.
						if (servicesDict.ContainsKey("primary"))
						{
							primaryAuthService = service;
						}
						
						authServices.Add(service);
					}
				}
			}
			
			this.Name = name;
			this.Alias = alias;
			this.FenbeLioID = fenbelioId;
			this.HasApp = hasApp;
			m_authServices = authServices;
			this.PrimaryAuthService = primaryAuthService;
			
			// The fields are already replaced here, so a false result for a missing primary
			// service still leaves the new data on the user.
			return primaryAuthService != null;
		}
		
		public bool HasAuthService(string serviceTypeName)
		{
			return m_authServices.Exists((UserAuthService authService) => authService.Type == serviceTypeName);
		}
		 
		private List<UserAuthService> m_authServices = new List<UserAuthService>();
	}
}

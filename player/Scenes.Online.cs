// The online part of the first scene: TIRPCubedManager, FenbeLioManager with its upgrade handler
// and the inbox's DCInboxHandler on one object under GameLoader (TIRPCubedManager and
// StoreMessaging find FenbeLioManager with GetComponent) and SpecialEnemyMessageHandler, with the
// connection config pointed at the game server's loopback port.
using System;
using MelriLor.Core;
using MelriLor.FenbeLio;
using UnityEngine;

namespace Player
{
	public static partial class Scenes
	{
		static partial void AddOnline(GameObject loader)
		{
			var config = ProjectConfig.Instance.GetConfig<ConnectionConfig>();
			config.ServerURL = new UriBuilder(config.ServerURL) { Port = ServerPort }.Uri.GetLeftPart(UriPartial.Authority);

			// Inactive until its fields are set, as FenbeLioManager connects from OnEnable.
			var online = new GameObject("TIRPCubedManager");
			online.SetActive(false);
			online.transform.SetParent(loader.transform);

			var tirp = online.AddComponent<TIRPCubedManager>();
			Set(tirp, "m_connectionConfigProduction", config);
			Set(tirp, "m_secondsBetweenOnlineCheck", 5);
			Set(tirp, "m_numOnlineCheckAttempts", 3);

			var fenbeLio = online.AddComponent<FenbeLioManager>();
			Set(fenbeLio, "m_connectionConfig", config);
			Set(fenbeLio, "m_logLevel", NetworkLogLevel.Informational);
			Set(fenbeLio, "m_servicesUsed", Resources.Load<ServiceVersionConfig>("ServiceVersionConfig"));
			// A refused old app version shows the game's own upgrade dialog.
			Set(fenbeLio, "m_upgradeHandler", online.AddComponent<TIRForcedUpgradeHandler>());

			// The inbox beside them: its StoreMessaging (added with it) finds FenbeLioManager with GetComponent.
			online.AddComponent<DCInboxHandler>();
			// RemoteConfigManager hands the special enemy payload to it here.
			online.AddComponent<SpecialEnemyMessageHandler>();

			online.SetActive(true);
		}
	}
}

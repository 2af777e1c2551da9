/*
 * Turns server messages of sale type into SaleInformation records and applies them to the
 * StoreManager. Messages are refreshed on login, and when the app resumes with an authenticated
 * user, each only if its flag is set. After a successful refresh, every previously applied sale is
 * disabled, the Sales map is cleared, and each parsed sale message is stored by name and enabled.
 * A FenbeLioManager is needed on the same object.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

using MelriLor.Core;
using MelriLor.FenbeLio;
using MelriLor.FenbeLio.Services;

namespace MelriLor.Store
{
	[RequireComponent (typeof(FenbeLioManager))]
	public class StoreMessaging : Singleton<StoreMessaging>
	{
		#region Constants

		private const string SaleDataKey = "sale";
		private const string MessageNameKey = "name";
		private const string PriorityKey = "priority";
		private const string ProductIdentifiersKey = "productsIdentifiers";
		private const string PayloadKey = "payload";

		#endregion

		#region Private Fields

		private FenbeLioManager m_fenbelio;
		private MessagingService m_messaging;

		#endregion
		
		#region Public Fields

		public bool RefreshMessagesOnLogin = true;
		public bool RefreshMessagesOnResume = true;

		/// <summary>
		/// Sales applied by the last successful refresh, keyed by name; a later sale with the same
		/// name replaces the earlier one.
		/// </summary>
		public Dictionary<string, SaleInformation> Sales = new Dictionary<string, SaleInformation>();

		#endregion
		
		#region Mono Functions

		/// <summary>
		/// Only login changes are subscribed here; refreshes on resume are handled in
		/// OnApplicationPause.
		/// </summary>
		private void Start() {
			m_fenbelio = GetComponent<FenbeLioManager>();

			if(m_fenbelio != null)
			{
				m_fenbelio.GetService<UserService>().LoginChanged += OnLoginChanged;
			}
		}
		
		private void OnApplicationPause(bool paused) {
			// Refreshes only when the app resumes (paused is false) and the current user is
			// authenticated.
			if(RefreshMessagesOnResume && !paused && m_fenbelio && m_fenbelio.GetService<UserService>().IsCurrentUserAuthenticated)
			{
				m_messaging = m_fenbelio.GetService<MessagingService>();

				if(m_messaging != null)
				{
					m_messaging.RefreshMessages(OnMessagesReceived);
				}
			}
		}
		
		#endregion
		
		#region Service Callbacks

		private void OnLoginChanged (User user) {
			if(RefreshMessagesOnLogin && user != null && user.IsAuthenticated)
			{				
				m_messaging = m_fenbelio.GetService<MessagingService>();
				
				if(m_messaging != null)
				{
					m_messaging.RefreshMessages(OnMessagesReceived);
				}
			}
		}
		
		#endregion


		/// <summary>
		/// Returns null when the message has no sale data string, or when the sale JSON has no
		/// name. Priority is read as a long. Expiry is the message's ExpiryTime taken as Unix
		/// seconds, so 3600 means one hour after the epoch. The payload comes from the message
		/// data, not from the sale JSON.
		/// </summary>
		public SaleInformation ProcessSaleMessage(Message saleMessage) {

			string saleDataString = saleMessage.Data[SaleDataKey] as string;
			
			if(string.IsNullOrEmpty(saleDataString)) {
				return null;
			}
			
			Dictionary<string, object> saleData = MelriLor.Core.JSON.Deserialise (saleDataString) as Dictionary<string, object>;
			
			if(!saleData.ContainsKey(MessageNameKey)) {
				return null;
			}
			
			SaleInformation information = new SaleInformation()
			{
				Name = saleData[MessageNameKey] as string
			};
			
			if(saleData.ContainsKey(PriorityKey)) {
				information.Priority = (long) saleData[PriorityKey];
			}
			
			information.Expires = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddSeconds(saleMessage.ExpiryTime);

			object payload = null;

			if(saleMessage.Data.TryGetValue(PayloadKey, out payload))
			{
				if(payload is System.Collections.Generic.IDictionary<string, object>)
					information.Payload = PayloadDescription.CreateFromDataTree(payload as System.Collections.Generic.IDictionary<string, object>);
			}

			object productIdentifiers = null;

			if(saleData.TryGetValue(ProductIdentifiersKey, out productIdentifiers))
			{
				// Identifiers in the list that are not strings are skipped.
				List<object> ids = saleData[ProductIdentifiersKey] as List<object>;

				for(int i = 0; i < ids.Count; i++) {
					object identifier = ids[i];
					
					if(identifier is string) {
						information.ProductsIdentifiers.Add(identifier as string);
					}
				}
			}


			information.Data = saleMessage.Data;

			return information;
		}


		/// <summary>
		/// Disabling every sale from the previous run first means that sales missing from the new
		/// messages end. Active sales in the StoreManager that are not in this map are left alone.
		/// </summary>
		public void ProcessStoreMessages()
		{
			Log.Debug ("StoreMessaging: Messages Received");

			StoreManager sm = StoreManager.Instance;

			foreach(KeyValuePair<string, SaleInformation> info in Sales) {
				sm.DisableSale(info.Value);
			}

			Sales.Clear ();
			
			m_messaging = m_fenbelio.GetService<MessagingService>();
			System.Collections.Generic.List<Message> messages = m_messaging.AllMessages;
			
			for (int i = 0; i < messages.Count; i++) 
			{
				Message message = messages [i];

				if(message.Type == StoreMessageType.SaleInformation)
				{
					SaleInformation information = ProcessSaleMessage(message);

					if(information != null) {
						Sales[information.Name] = information;

						sm.EnableSale(information);
					}
				}
			}
		}



		/// <summary>
		/// A failed refresh leaves the current sales in place.
		/// </summary>
		private void OnMessagesReceived(bool success){
			
			if(success)
			{
				ProcessStoreMessages();
			}
		}
	}
}

/*
 * Builds Message objects from server dictionaries with two factories and sends mark-read requests
 * back through the IMessageMarkReadService that built them. The first factory derives the
 * recipient type from "msg_id" and reads the "read" flag. The second takes the recipient type from
 * the caller; it also reads "id", "event_id" and, for alliances, "alliance_id", and always starts
 * the message as unread. Both return null unless "guid" and "type" are present.
 */
using System;
using System.Collections.Generic;
using MelriLor.FenbeLio.Services.Deprecated.V1;

namespace MelriLor.FenbeLio.Services
{
	public class Message
	{
		public enum MessageRecipientType
		{
			App,
			User,
			Alliance,
		}

		public Message()
		{
		}

		/// <summary>
		/// Set only by the factories. A Message made with the public constructor has none, and its
		/// MarkMessageRead then dereferences null.
		/// </summary>
		private IMessageMarkReadService m_messagingService;

		public static Message CreateFromDataTree(IMessageMarkReadService messagingService, IDictionary<string, object> dataTree)
		{
			string guid;
			long type;
			if(!dataTree.TryGetTypedValue("guid", out guid) || !dataTree.TryGetTypedValue("type", out type))
				return null;

			long expires = 0L;
			// Optional fields fall back to defaults: expires 0, read false and msg_id -1.
			dataTree.TryGetTypedValue("expires", 0L, out expires);

			bool isRead = false;
			dataTree.TryGetTypedValue("read", false, out isRead);

			int userMsgId = -1;
			dataTree.TryGetTypedValue("msg_id", -1, out userMsgId);

			IDictionary<string, object> data;
			dataTree.TryGetTypedValue("data", out data);

			PayloadDescription payload = null;
			IDictionary<string, object> payloadData;
			if(dataTree.TryGetTypedValue("payload", out payloadData))
				payload = MelriLor.FenbeLio.Services.PayloadDescription.CreateFromDataTree(payloadData);

			string subtype;
			dataTree.TryGetTypedValue("subtype", out subtype);

			var message = new Message();
			message.m_messagingService = messagingService;
			message.Subtype = subtype;
			message.GUID = guid;
			// The type is read as a long and narrowed to int.
			message.Type = (int)type;
			message.ExpiryTime = expires;
			message.PayloadDescription = payload;
			message.Data = data;
			message.IsRead = isRead;
			message.TypedMessageID = userMsgId;
			// A msg_id of 42 gives User, while a missing msg_id (-1) or 0 gives App.
			message.RecipientType = (userMsgId > 0) ? MessageRecipientType.User : MessageRecipientType.App;
			return message;
		}

		public static Message CreateFromDataTree(IMessageMarkReadService messagingService, IDictionary<string, object> dataTree, MessageRecipientType recipientType, long recipientId = 0)
		{
			string guid;
			long type;
			if(!dataTree.TryGetTypedValue("guid", out guid) || !dataTree.TryGetTypedValue("type", out type))
				return null;

			long expires = 0L;
			dataTree.TryGetTypedValue("expires", 0L, out expires);

			int msgId = -1;
			dataTree.TryGetTypedValue("id", -1, out msgId);

			IDictionary<string, object> data;
			dataTree.TryGetTypedValue("data", out data);

			PayloadDescription payload = null;
			IDictionary<string, object> payloadData;
			if(dataTree.TryGetTypedValue("payload", out payloadData))
				payload = MelriLor.FenbeLio.Services.PayloadDescription.CreateFromDataTree(payloadData);

			int eventId = 0;
			dataTree.TryGetTypedValue("event_id", 0, out eventId);

			if (recipientType == MessageRecipientType.Alliance)
			{
				// For alliances, the passed recipientId is replaced by "alliance_id" from the
				// tree, using 0 when the key is missing.
				dataTree.TryGetTypedValue("alliance_id", 0L, out recipientId);
			}

			string subtype;
			dataTree.TryGetTypedValue("subtype", out subtype);

			var message = new Message();
			message.m_messagingService = messagingService;
			message.Subtype = subtype;
			message.GUID = guid;
			message.Type = (int)type;
			message.ExpiryTime = expires;
			message.PayloadDescription = payload;
			message.Data = data;
			// Messages from this factory always start unread; no read flag is taken from the tree.
			message.IsRead = false;
			message.TypedMessageID = msgId;
			message.RecipientType = recipientType;
			message.RecipientID = recipientId;
			message.EventID = eventId;
			return message;
		}

		public string GUID { get; private set; }
		[Obsolete("User Message ID is obsolete, use the more generic 'TypedMessageID' instead")]
		public int UserMessageID { get { return TypedMessageID; } }

		[Obsolete("IsUserMessage is obsolete - use recipient type instead")]
		public bool IsUserMessage { get { return RecipientType == MessageRecipientType.User; } }

		public int TypedMessageID { get; private set; }
		public int Type { get; private set; }
		public string Subtype { get; private set; }
		public long ExpiryTime { get; private set; }
		public PayloadDescription PayloadDescription { get; private set; }
		public IDictionary<String, object> Data { get; private set; }
		public bool IsRead { get; private set; }
		public MessageRecipientType RecipientType { get; private set; }
		public int EventID { get; private set; }
		/// <summary>
		/// True only for a positive EventID, so a missing "event_id" (0) means no link.
		/// </summary>
		public bool LinkedToEvent { get { return EventID > 0; } }
		public long RecipientID { get; private set; }

		[Obsolete("Message ID is unique per type, so instead use the version which provides an ID and type. This call will wrap the delegate with one which is the new signature")]
		public AsyncFenbeLioOperation<bool> MarkMessageRead(Action<bool, int> messageMarkedRead)
		{
			// Wraps the two-argument callback in one that drops the recipient type.
			return MarkMessageRead(new Action<bool, int, MessageRecipientType>((a1, a2, a3) => messageMarkedRead(a1, a2)));
		}

		public AsyncFenbeLioOperation<bool> MarkMessageRead(Action<bool, int, MessageRecipientType> messageMarkedRead = null)
		{
			// IsRead becomes true locally before the request is made. It stays true even when the
			// service returns null for non-User messages or the request fails.
			IsRead = true;
			return m_messagingService.MarkMessageRead(this, messageMarkedRead);
		}

		public override string ToString()
		{
			return string.Format ("[Message: GUID={0}, TypedMessageID={1}, RecipientType={2}, Type={3}, ExpiryTime={4}, PayloadDescription={5}, IsRead={6}, RecipientID={7}]", GUID, TypedMessageID, RecipientType, Type, ExpiryTime, PayloadDescription, IsRead, RecipientID);
		}
	}

}

/*
 * Keeps an in-memory inbox filled from "/inbox/get", marks user messages read and sends
 * user-to-user messages with an optional push notification. It implements IMessageMarkReadService,
 * so each Message built here keeps a reference back to this service and routes its own
 * MarkMessageRead through it. Start must run first to fetch the UserService. Unlike the other
 * services, these calls do not check that a user is authenticated.
 */
using System;
using System.Collections.Generic;

namespace MelriLor.FenbeLio.Services.Deprecated.V1
{
	public class MessagingService : OnlineService, IMessageMarkReadService
	{
		private UserService m_userService;
		/// <summary>
		/// Messages hands out this same list instance. Its contents are replaced on each successful
		/// refresh, so held references see the change.
		/// </summary>
		private List<Message> m_messages = new List<Message>();
		public MessagingService()
		{
		}

		public List<Message> Messages
		{
			get { return m_messages; }
		}

		public override void Start (IRequestManager requestManager, IOnlineServiceManager serviceManager)
		{
			base.Start (requestManager, serviceManager);
			m_userService = serviceManager.GetService<UserService>();
		}

		public AsyncFenbeLioOperation<bool> RefreshMessages(Action<bool> messageDataReceived = null)
		{
			var request = new Request("/inbox/get", m_userService.CurrentUser);
			var op = new AsyncFenbeLioOperation<bool>(request);
			request.SetCompleteCallback((Request req) => OnMessagesRefreshed(req, op, messageDataReceived));
			m_requestManager.SendRequest(request);
			return op;
		}

		public AsyncFenbeLioOperation<bool> MarkMessageRead(Message message, Action<bool, int, Message.MessageRecipientType> messageMarkedRead = null)
		{
			// Returns null for App and Alliance messages; only User messages are sent to the
			// server with their TypedMessageID.
			if (message.RecipientType != Message.MessageRecipientType.User)
				return null;

			var request = new Request("/inbox/set_message_read", m_userService.CurrentUser);
			var op = new AsyncFenbeLioOperation<bool>(request);
			request.SetArgument("id", message.TypedMessageID);
			request.SetCompleteCallback((Request req) => OnMessageMarkedRead(req, message.TypedMessageID, op, messageMarkedRead));
			m_requestManager.SendRequest(request);
			return op;
		}

		public AsyncFenbeLioOperation<bool> SendUserMessage(long destinationUserId, IDictionary<string, object> content, int messageType, int expiryDays, Action<bool, long> messageSentCallback = null)
		{
			// Passes null for all push fields, so no push notification is attached.
			return SendUserMessageWithPush(destinationUserId, content, messageType, expiryDays, null, null, null, messageSentCallback);
		}

		public AsyncFenbeLioOperation<bool> SendUserMessageWithPush(long destinationUserId , IDictionary<string, object> content, int messageType, int expiryDays, string pushTitle = null, string pushMessage = null, string pushDeeplink = null, Action<bool, long> messageSentCallback = null)
		{
			var request = new Request("/inbox/user_send_user_message", m_userService.CurrentUser);
			var op = new AsyncFenbeLioOperation<bool>(request);
			// Setting the callback before the arguments is harmless, since nothing is sent until
			// SendRequest below.
			request.SetCompleteCallback((Request req) => OnMessageSent(req, destinationUserId, op, messageSentCallback));
			request.SetArgument("content", content);
			request.SetArgument("type", messageType);
			request.SetArgument("user_id", destinationUserId);
			request.SetArgument("expiry_days", expiryDays);
			// A push block is attached only when both title and message are non-empty; the
			// deeplink is added only when it is also non-empty.
			if(!string.IsNullOrEmpty(pushTitle) && !string.IsNullOrEmpty(pushMessage)) {
				Dictionary<string, object> pushNotification = new Dictionary<string, object>()
				{
					{ "title", pushTitle },
					{ "message", pushMessage }
				};
				if(!string.IsNullOrEmpty(pushDeeplink))
					pushNotification["deeplink"] = pushDeeplink;

				request.SetArgument("push_notification", pushNotification);
			}
			
			m_requestManager.SendRequest(request);
			return op;
		}

		private void OnMessagesRefreshed(Request req, AsyncFenbeLioOperation<bool> op, Action<bool> messageDataReceived)
		{
			if(req.IsSuccessful) {
				// The list is cleared only on success, so a failed refresh keeps the previous
				// messages. A success without "messages" leaves the list empty.
				m_messages.Clear();
				IList<object> messages;
				if(req.ResponseData.TryGetTypedValue("messages", out messages)) {
					for(int i = 0; i < messages.Count; ++i) {
						var messageDescription = messages[i] as IDictionary<string, object>;
						// Uses the overload that derives the recipient type from "msg_id"; entries
						// that yield null are dropped.
						var message = Message.CreateFromDataTree(this, messageDescription);
						if(message != null) {
							m_messages.Add(message);
						}
					}
				}
			}

			op.Complete(req.IsSuccessful);
			if(messageDataReceived != null) {
				messageDataReceived(req.IsSuccessful);
			}
		}

		private void OnMessageMarkedRead(Request request, int messageId, AsyncFenbeLioOperation<bool> op, Action<bool, int, Message.MessageRecipientType> messageMarkedRead)
		{
			op.Complete(request.IsSuccessful);
			if (messageMarkedRead != null)
				messageMarkedRead(request.IsSuccessful, messageId, Message.MessageRecipientType.User);
		}

		private void OnMessageSent(Request req, long userId, AsyncFenbeLioOperation<bool> op, Action<bool, long> messageSentCallback)
		{
			op.Complete(req.IsSuccessful);
			if (messageSentCallback != null)
			{
				// Reports the destination user id the message was sent to.
				messageSentCallback.Invoke(req.IsSuccessful, userId);
			}
		}
	}
}

/*
 * Loads the inbox with one request, splits the messages into app, user and alliance lists, and
 * also keeps a combined list of all three. It also sends read receipts and user-to-user messages.
 * Each call returns an operation, and that operation is completed before the optional callback is
 * invoked with the outcome. Every request is made as UserService's current user, so Start must
 * have run first.
 */
using System.Collections.Generic;

namespace MelriLor.FenbeLio.Services {
    public class MessagingService : OnlineService, IMessageMarkReadService {
        private UserService m_userService;


        #region Properties
        protected override string ServiceURLName { get { return "inbox"; } }
        protected override string ServiceVersionString { get { return "v1.1"; } }

        /// <summary>
        /// These return the live lists, which are cleared and refilled in place on each successful
        /// refresh, so callers holding them see the new contents.
        /// </summary>
        public List<Message> AllMessages { get { return m_messages; } }
        public List<Message> AppMessages { get { return m_appMessages; } }
        public List<Message> AllianceMessages { get { return m_allianceMessages; } }
        public List<Message> UserMessages { get { return m_userMessages; } }

        #endregion

        #region Private Member Data
        /// <summary>
        /// Combined list, filled in the order app, user, alliance by ProcessMessageList during a
        /// refresh.
        /// </summary>
        List<Message> m_messages = new List<Message>();
        List<Message> m_appMessages = new List<Message>();
        List<Message> m_userMessages = new List<Message>();
        List<Message> m_allianceMessages = new List<Message>();
        #endregion

        public override void Start(IRequestManager requestManager, IOnlineServiceManager serviceManager) {
            base.Start(requestManager, serviceManager);
            m_userService = serviceManager.GetService<UserService>();
        }

        /// <summary>
        /// Completes with true or false for the request's success; the messages themselves are read
        /// through the list properties afterwards.
        /// </summary>
        public AsyncFenbeLioOperation<bool> RefreshMessages(System.Action<bool> messageDataReceived = null) {
            Request req = new Request(GetServiceURL("get"), m_userService.CurrentUser);
            AsyncFenbeLioOperation<bool> op = new AsyncFenbeLioOperation<bool>(req);
            req.SetCompleteCallback((Request r) => {
                OnMessagesRefreshed(r, op, messageDataReceived);
            });
            m_requestManager.SendRequest(req);
            return op;
        }

        public AsyncFenbeLioOperation<bool> MarkMessageRead(Message message, System.Action<bool, int, Message.MessageRecipientType> messageMarkedRead = null) {
            if(message.RecipientType == Message.MessageRecipientType.App)
                return null; //We don't send Read Receipts to the server for app messages (they're basically immediately broadcast, client side)
            // Any recipient type other than User, which here means Alliance since App has already
            // returned, uses the alliance endpoint. Local message state is not changed by this
            // call.
            string url = (message.RecipientType == Message.MessageRecipientType.User) ? GetServiceURL("set_read/user") : GetServiceURL("set_read/alliance");
            Request req = new Request(url, m_userService.CurrentUser);
            AsyncFenbeLioOperation<bool> op = new AsyncFenbeLioOperation<bool>(req);
            req.SetArgument("id", message.TypedMessageID);

            req.SetCompleteCallback((Request r) => {
                OnMessageMarkedRead(r, message.TypedMessageID, message.RecipientType, op, messageMarkedRead);
            });
            m_requestManager.SendRequest(req);
            return op;
        }

        /// <summary>
        /// expiryDays is converted to minutes for the minutes argument, and no push data is
        /// sent.
        /// </summary>
        public AsyncFenbeLioOperation<bool> SendUserMessage(long destinationUserId, IDictionary<string, object> content, int messageType, int expiryDays, System.Action<bool,long> messageSentCallback = null) {
            // Example: expiryDays 3 becomes 3 * 24 * 60 = 4320 minutes. The multiplication is
            // plain int arithmetic, so values above about 1,491,308 days overflow.
            return SendUserMessageWithPush(destinationUserId, content,messageType,expiryDays * 24 * 60,null,null,null, messageSentCallback);
        }

        /// <summary>
        /// The callback receives the success flag and the destination user ID.
        /// </summary>
        public AsyncFenbeLioOperation<bool> SendUserMessageWithPush(long destinationUserId, IDictionary<string, object> content, int messageType, int expiryMinutes, string pushTitle = null, string pushMessage = null, string pushDeeplink = null, System.Action<bool,long> messageSentCallback = null) {
            Request req = new Request(GetServiceURL("send_message/user"), m_userService.CurrentUser);
            AsyncFenbeLioOperation<bool> op = new AsyncFenbeLioOperation<bool>(req);
            req.SetCompleteCallback((Request r) => {
                OnMessageSent(r, destinationUserId, op, messageSentCallback);
            });
            req.SetArgument("content", content);
            req.SetArgument("type", messageType);
            req.SetArgument("user_id", destinationUserId);
            req.SetArgument("expiry_mins", expiryMinutes);
            // A push notification is attached only when both title and message are non-empty. A
            // deeplink on its own is ignored, and when present it is added as an optional field.
            if(!string.IsNullOrEmpty(pushTitle) && !string.IsNullOrEmpty(pushMessage)) {
                Dictionary<string, object> pushDict = new Dictionary<string, object>() {
                    { "title", pushTitle},
                    { "message", pushMessage},
                };
                if(!string.IsNullOrEmpty(pushDeeplink)) {
                    pushDict["deeplink"] = pushDeeplink;
                }
                req.SetArgument("push_notification", pushDict);
            }
            
            m_requestManager.SendRequest(req);
            return op;
        }

        /// <summary>
        /// The lists are cleared only on success, so a failed refresh keeps the previous messages.
        /// A section missing from the response leaves its list empty. User messages are tagged with
        /// the current user's ID as recipient, while the other types use the default of 0.
        /// </summary>
        private void OnMessagesRefreshed(Request req, AsyncFenbeLioOperation<bool> op, System.Action<bool> messageDataReceived) {
            if(req.IsSuccessful) {
                m_messages.Clear();
                m_appMessages.Clear();
                m_userMessages.Clear();
                m_allianceMessages.Clear();
                IList<object> msgList;
                if(Helpers.TryGetTypedValue(req.ResponseData, "app", out msgList)) {
                    ProcessMessageList(msgList, Message.MessageRecipientType.App, m_appMessages);
                }
                if(Helpers.TryGetTypedValue(req.ResponseData, "user", out msgList)) {
                    ProcessMessageList(msgList, Message.MessageRecipientType.User, m_userMessages, m_userService.CurrentUser.FenbeLioID);
                }
                if(Helpers.TryGetTypedValue(req.ResponseData, "alliance", out msgList)) {
                    ProcessMessageList(msgList, Message.MessageRecipientType.Alliance, m_allianceMessages);
                }

            }
            op.Complete(req.IsSuccessful);
            if(messageDataReceived != null) {
                messageDataReceived(req.IsSuccessful);
            }
        }

        /// <summary>
        /// Entries for which Message.CreateFromDataTree returns null are dropped. Entries that are
        /// not dictionaries are passed in as null.
        /// </summary>
        private void ProcessMessageList(IList<object> messagesNode, Message.MessageRecipientType recipientType, List<Message> listToPopulate, long recipientId = 0) {
            for(int i = 0; i < messagesNode.Count; ++i) {
                IDictionary<string, object> msgDict = messagesNode[i] as IDictionary<string, object>;
                Message m = Message.CreateFromDataTree(this, msgDict, recipientType, recipientId);
                if(m != null) {
                    listToPopulate.Add(m);
                }
            }
            // Appends the whole target list, which OnMessagesRefreshed has just cleared, so each
            // message lands in the combined list once.
            m_messages.AddRange(listToPopulate);
        }

        /// <summary>
        /// Only reports the outcome; the message's read state is not changed here.
        /// </summary>
        private void OnMessageMarkedRead(Request request, int messageId, Message.MessageRecipientType recipientType, AsyncFenbeLioOperation<bool> op, System.Action<bool, int, Message.MessageRecipientType> messageMarkedRead) {
            op.Complete(request.IsSuccessful);
            if(messageMarkedRead != null) {
                messageMarkedRead(request.IsSuccessful, messageId, recipientType);
            }
        }

        private void OnMessageSent(Request req, long userId, AsyncFenbeLioOperation<bool> op, System.Action<bool, long> messageSentCallback) {
            op.Complete(req.IsSuccessful);
            if(messageSentCallback != null) {
                messageSentCallback(req.IsSuccessful, userId);
            }
        }
    }
}

using System;

namespace MelriLor.FenbeLio.Services
{
	/// <summary>
	/// The messaging service a Message reports its read state to.
	/// </summary>
	public interface IMessageMarkReadService
	{
		/// <summary>
		/// May return null when the message's recipient type is not sent to the server.
		/// </summary>
		AsyncFenbeLioOperation<bool> MarkMessageRead(Message message, Action<bool, int, Message.MessageRecipientType> messageMarkedRead = null);
	}
}

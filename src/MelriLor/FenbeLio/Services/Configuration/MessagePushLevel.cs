namespace MelriLor.FenbeLio.Services.Configuration
{
	/// <summary>
	/// Push level values for a user message.
	/// </summary>
	public static class MessagePushLevel
	{
		public const int DataPacket = 1;
	}
}

namespace MelriLor.FenbeLio.Services.Configuration
{
	/// <summary>
	/// Message type values sent as "type" with a user message.
	/// </summary>
	public static class MessageType
	{
		public const int Text = 0;
	}
}

namespace MelriLor.Store
{
	/// <summary>
	/// Message.Type values of the inbox messages that StoreMessaging reads.
	/// </summary>
	public static class StoreMessageType
	{
		public const int SaleInformation = 1;
	}
}

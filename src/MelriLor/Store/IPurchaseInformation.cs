namespace MelriLor.Store
{
	/// <summary>
	/// A product's price as the store reports it.
	/// </summary>
	public interface IPurchaseInformation
	{
		double GetPrice();

		/// <summary>
		/// The price formatted for display, with its currency sign.
		/// </summary>
		string GetLocalisedPrice();

		string GetCurrencyCode();
	}
}

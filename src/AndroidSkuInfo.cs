using System.Collections.Generic;
using MelriLor.Store;

/// <summary>
/// One product's details from the Google Play store, read from its SKU details JSON.
/// </summary>
public class AndroidSkuInfo : IPurchaseInformation
{
    private readonly string m_productId;
    private readonly string m_price;
    private readonly long m_priceAmountMicros;
    private readonly string m_priceCurrencyCode;

    public AndroidSkuInfo( Dictionary<string, object> dict )
    {
        if( dict.ContainsKey( "productId" ) )
        {
            m_productId = dict["productId"].ToString();
        }

        if( dict.ContainsKey( "price" ) )
        {
            m_price = dict["price"].ToString();
        }

        if( dict.ContainsKey( "price_amount_micros" ) )
        {
            m_priceAmountMicros = long.Parse( dict["price_amount_micros"].ToString() );
        }

        if( dict.ContainsKey( "price_currency_code" ) )
        {
            m_priceCurrencyCode = dict["price_currency_code"].ToString();
        }
    }

    public string ProductId
    {
        get { return m_productId; }
    }

    /// <summary>
    /// The price in the currency's units; the store gives it in millionths.
    /// </summary>
    public double GetPrice()
    {
        return m_priceAmountMicros / 1000000.0;
    }

    public string GetLocalisedPrice()
    {
        return m_price;
    }

    public string GetCurrencyCode()
    {
        return m_priceCurrencyCode;
    }
}

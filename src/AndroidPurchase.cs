/*
 * Turns one parsed purchase record into an immutable object: the constructor copies known keys out
 * of a string-keyed dictionary, keeps the raw JSON text unchanged for later signature checks, and
 * read-only properties expose the values. Keys absent from the dictionary leave their fields at
 * defaults, so strings stay null, PurchaseTime stays 0 and PurchaseState stays Purchased, because
 * Purchased is the enum's zero value.
 */
using System;
using System.Collections.Generic;

public class AndroidPurchase
{
    /// <summary>
    /// Numeric states as stored in the record; the constructor casts the parsed integer directly,
    /// so a value such as 3 gives an unnamed enum value rather than an error.
    /// </summary>
    public enum AndroidPurchaseState : int
    {
        Purchased = 0,
        Canceled = 1,
        Refunded = 2
    }

    private readonly string m_packageName;
    private readonly string m_orderId;
    private readonly string m_productId;
    private readonly String m_developerPayload;
    private readonly String m_type;
    private readonly long m_purchaseTime;
    private readonly AndroidPurchaseState m_purchaseState;
    private readonly string m_purchaseToken;
    private readonly string m_signature;
    private readonly string m_json;

    /// <summary>
    /// dict must not be null, since every field read starts with dict.ContainsKey; json is stored
    /// as given and is not compared with dict.
    /// </summary>
    public AndroidPurchase( Dictionary<string, object> dict, string json, string signature )
    {
        m_json = json;

        if( dict.ContainsKey( "packageName" ) )
        {
            m_packageName = dict["packageName"].ToString();
        }

        if( dict.ContainsKey( "orderId" ) )
        {
            m_orderId = dict["orderId"].ToString();
        }

        if( dict.ContainsKey( "productId" ) )
        {
            m_productId = dict["productId"].ToString();
        }

        if( dict.ContainsKey( "developerPayload" ) )
        {
            m_developerPayload = dict["developerPayload"].ToString();
        }

        if( dict.ContainsKey( "type" ) )
        {
            // Unlike the other keys, a non-string value here gives null rather than its ToString
            // text.
            m_type = dict["type"] as string;
        }

        if( dict.ContainsKey( "purchaseState" ) )
        {
            // Parsing goes through ToString, so a boxed number and a numeric string both work,
            // e.g. 1 or "1" both give Canceled; non-numeric text throws FormatException.
            m_purchaseState = ( AndroidPurchaseState )int.Parse( dict["purchaseState"].ToString() );
        }

        if( dict.ContainsKey( "purchaseTime" ) )
        {
            m_purchaseTime = long.Parse( dict["purchaseTime"].ToString() );
        }

        if( dict.ContainsKey( "purchaseToken" ) )
        {
            m_purchaseToken = dict["purchaseToken"].ToString();
        }

        // A signature inside the record takes precedence; the signature argument is used only when
        // the key is missing.
        if( dict.ContainsKey( "signature" ) )
        {
            m_signature = dict["signature"].ToString();
        }
        else
        {
            m_signature = signature;
        }
    }

    public string PackageName
    {
        get { return m_packageName; }
    }

    public string OrderId
    {
        get { return m_orderId; }
    }

    public string ProductId
    {
        get { return m_productId; }
    }

    public string DeveloperPayload
    {
        get { return m_developerPayload; }
    }

    public string Type
    {
        get { return m_type; }
    }

    public long PurchaseTime
    {
        get { return m_purchaseTime; }
    }

    public AndroidPurchaseState PurchaseState
    {
        get { return m_purchaseState; }
    }

    public string PurchaseToken
    {
        get { return m_purchaseToken; }
    }

    public string Signature
    {
        get { return m_signature; }
    }

    public string Json
    {
        get { return m_json; }
    }
}

/*
 * Extension methods that read currency amounts and flags from store products' string properties.
 * GetRegularAmount parses the Amount property. The sales variants scale it by a sale multiplier or
 * by markers in a product identifier, then round to the nearest 10 through RoundToInt.
 */
using MelriLor.Core;
using MelriLor.Store;
using System;
using System.Collections.Generic;
using UnityEngine;

#region PremiumCurrencyStoreProduct
public static class PremiumCurrencyStoreProduct
{
    public static List<StoreProduct> GetPremiumCurrencyStoreProducts(this ProductCatalogue catalogue)
    {
        List<StoreProduct> products = new List<StoreProduct>();
        for (int i = 0; i < catalogue.Products.Count; i++)
        {
            if (catalogue.Products[i].Category == "PremiumCurrency")
            {
                products.Add(catalogue.Products[i]);
            }
        }
        return products;
    }

    public static int GetRegularAmount(this StoreProduct product)
    {
        int amount = 0;
        if (product != null)
        {
            string amountVal = product.Properties["Amount"];
            // A null product or an unparsable value gives 0.
            int.TryParse(amountVal, out amount);
        }
        return amount;
    }

    public static int GetSalesAmount(this StoreProduct product)
    {
        float amount = GetRegularAmount(product);
        if (product != null && product.Sale != null)
        {
            string multiplier = product.Sale.Data["Multiplier"].ToString();
            float temp;
            if (float.TryParse(multiplier, out temp))
            {
                amount *= temp;
            }
        }

        // Example: Amount 100 with Multiplier 1.33 gives 133, then 13.3, RoundToInt 13, result
        // 130. Without a sale or a parsable multiplier, the regular amount is still rounded to 10.
        return RoundToInt(Mathf.Round(amount) / 10f) * 10;
    }

    public static int GetSalesAmountForProductIdentifier(this StoreProduct product, string productIdentifier)
    {
        float amount = GetRegularAmount(product);

        // Checks run in order and the first match wins, so an identifier containing both 20 and 50
        // gets 1.2. Example: Amount 500 with 50 in the identifier gives 750.
        if (productIdentifier.Contains("First") || productIdentifier.Contains("first"))
        {
            amount *= 2f;
        }
        else if (productIdentifier.Contains("20"))
        {
            amount *= 1.2f;
        }
        else if (productIdentifier.Contains("33"))
        {
            amount *= 1.33f;
        }
        else if (productIdentifier.Contains("50"))
        {
            amount *= 1.5f;
        }

        return RoundToInt(Mathf.Round(amount) / 10f) * 10;
    }

    public static int GetPremiumCurrency(this StoreProduct product)
    {
        return GetSalesAmount(product);
    }

    public static bool IsHotDeal(this StoreProduct product)
    {
        int hotDealValue = 0;

        if (product != null)
        {
            string amountVal = product.Properties["HotDeal"];
            int.TryParse(amountVal, out hotDealValue);
        }
        // Any nonzero parsed HotDeal value counts; a null product or unparsable text is not a hot
        // deal.
        return hotDealValue != 0;
    }

    private static int RoundToInt(float f)
    {
        // Halves round upward: 12.5 gives 13, and -12.5 gives -12.
        return Mathf.FloorToInt(f + 0.5f);
    }
}
#endregion

/*
 * Plain data for a sale: its name, priority, the product identifiers it covers, expiry time, a
 * payload description and extra data.
 */
using System;
using System.Collections.Generic;
using MelriLor.FenbeLio.Services;

namespace MelriLor.Store
{
    public class SaleInformation
    {
        public string Name;
        public long Priority;
        public List<string> ProductsIdentifiers = new List<string>();
        public DateTime Expires;
        
        public PayloadDescription Payload;
        public IDictionary<string, object> Data;
    }
}

/*
 * Serializable store data holders: a named sale with a purchase identifier, a string-to-string
 * property map, a default purchasing identifier, and a list of Purchasing entries.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

using MelriLor.Core;
using MelriLor.Core.Collections;

namespace MelriLor.Store
{
	[Serializable]
	public class Sale 
	{
		public string Name;
		public string PurchaseIdentifier;
	}
    
    [Serializable]
    public class ProductProperties : SerializableDictionary<string, string> {
        
    }
    
	[Serializable]
	public class DefaultPurchasingIdentifier
	{
		public string Identifier;
	}
	
	[Serializable]
	public class PurchasingList : List<Purchasing>
	{
		
	}
}

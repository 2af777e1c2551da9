using System;
using System.Collections.Generic;

using UnityEngine;

using MelriLor.Core;
using MelriLor.Core.Storage;

namespace MelriLor.Store
{
	/// <summary>
	/// Store product asset. The static definition comes from the serialized fields or from Load.
	/// Per-player flags live in m_state, a dictionary in KeyValueStorage stored under
	/// "st:p:&lt;identifier&gt;".
	/// </summary>
	public class StoreProduct : ScriptableObject
	{
		[SerializeField] private string	m_identifier;		
		[SerializeField] private string	m_name;		
		[SerializeField] private string	m_category;
		[SerializeField] private string	m_description;

		[SerializeField] private bool m_consumable;

		[SerializeField] private bool m_subscription;

		[SerializeField] private List<Purchasing> m_productPurchasing 	= new List<Purchasing>();
		[SerializeField] private DefaultPurchasingIdentifier m_defaultPurchasingIdentifier = new DefaultPurchasingIdentifier();

		[NonSerialized] private Purchasing m_defaultPurchasing;
		[NonSerialized] private Purchasing m_purchasing;
		
		[NonSerialized] private SaleInformation m_saleInformation;

		/// <summary>
		/// Per-player saved state. Initialise or Construct must set it before Enabled, Purchased,
		/// New or Discontinued are read or written.
		/// </summary>
		private DictionaryValue m_state;

		/// <summary>
		/// Used to store a basic key in an encoded form for saving in general storage
		/// </summary>
		public static readonly string IdentifierKey 	= "i";	
		
		/// <summary>
		/// Short keys inside the product's state dictionary. Renaming one orphans values already
		/// saved under the old key.
		/// </summary>
		private static readonly string EnabledKey 		= "e";
		private static readonly string PurchasedKey 	= "p";
		private static readonly string NewKey 			= "n";
		private static readonly string DiscountinuedKey = "d";

		/// <summary>
		/// Used to store the definition in an encoded form for saving in general storage
		/// </summary>
		private static readonly string DefinitionKey 	= "df";
		
		#region Properties
		public string Identifier
		{
			get { return m_identifier; }
			set { m_identifier = value; }
		}

		public bool Enabled
		{
			// A product counts as enabled until something writes false.
			get { return m_state.Get<bool>(EnabledKey, true); }
			set { m_state[EnabledKey] = value; }
		}

		/// <summary>
		/// The product name.
		/// </summary>
		public string Name
		{
			get { return m_name; }
			set { m_name = value; }
		}

		/// <summary>
		/// The category the product falls into
		/// </summary>
		public string Category
		{
			get { return m_category; }
			private set { m_category = value; }
		}

		/// <summary>
		/// The description of the products benefit
		/// </summary>
		public string Description
		{
			get { return m_description; }
			private set { m_description = value; }
		}

		/// <summary>
		/// Is this product a consumable.  
		/// </summary>
		public bool Consumable
		{
			get { return m_consumable; }
			private set { m_consumable = value; }
		}

		public bool Subscription
		{
			get { return m_subscription; }
			private set { m_subscription = value; }
		}

		/// <summary>
		/// The set of purchasing possibilties for creation of transactions purchasing this product
		/// </summary>
		public List<Purchasing> ProductPurchasing
		{
			get { return m_productPurchasing; }
		}

		/// <summary>
		/// Has this product ever been purchased.
		/// </summary>
		public bool Purchased
		{
			get { return m_state.Get<bool>(PurchasedKey, false); }
			private set { m_state[PurchasedKey] = value; }
		}

		/// <summary>
		/// Is this product new?
		/// </summary>
		public bool New
		{
			// A product counts as new until something sets this to false.
			get { return m_state.Get<bool>(NewKey, true); }
			set { m_state[NewKey] = value; }
		}	

		/// <summary>
		/// Has this product been discontinued?
		/// </summary>
		public bool Discontinued
		{
			get { return m_state.Get<bool>(DiscountinuedKey, false); }
			private set { m_state[DiscountinuedKey] = value; }
		}			

		/// <summary>
		/// Returns the current purchasing information for this product. 
		/// </summary>
		public Purchasing PurchaseInformation  
		{
			get { return m_purchasing; }
		}	

		/// <summary>
		/// Returns the default purchasing information. 
		/// </summary>
		public Purchasing DefaultPurchaseInformation  
		{
			get { return m_defaultPurchasing; }
		}				

		/// <summary>
		/// Is the current purchasing information considered on sale?
		/// </summary>
		public bool OnSale
		{
			// This compares references, so it is true whenever the selected Purchasing is a
			// different object from the default one.
			get { return (m_defaultPurchasing != m_purchasing); }
		}

		/// <summary>
		/// If there is sale information this will specify this sale.
		/// </summary>
		public SaleInformation Sale 
		{
			get { return m_saleInformation; }
			set
			{
				// The only way to change the sale is to specify the purchasing being considered the sale!
				if (value != null)
				{
					// A sale whose name matches no purchasing is ignored, leaving both the sale
					// and the current purchasing unchanged.
					foreach (Purchasing purchasing in ProductPurchasing)
					{
						if (purchasing.Name == value.Name)
						{
							m_saleInformation = value;
							m_purchasing = purchasing;
							break;
						}
					}
				}
				else
				{
					// Clearing the sale restores the default purchasing, which stays null until
					// UpdateStoreIdentifier has found one.
					m_saleInformation = null;
					m_purchasing = m_defaultPurchasing;
				}
			}
		}				
		#endregion

		/// <summary>
		/// Attaches saved state for a product whose Identifier is already set, because the
		/// identifier forms the key. For example, "gems" gives "st:p:gems".
		/// </summary>
		public void Initialise()
		{
			/**
			 * And store the key/definition in storage for later.
			 */
			string productKey = string.Format("st:p:{0}", Identifier);

			if (!KeyValueStorage.TryGetKeyValue(productKey, out m_state))
			{
				m_state = KeyValueStorage.SetDictionary(productKey);
			}			

			UpdateStoreIdentifier();
		}

		/// <summary>
		/// Builds a product from its identifier alone. If state exists from an earlier run, the
		/// cached definition JSON is passed back through Load.
		/// </summary>
		public virtual void Construct(string identifier)
		{
			Identifier = identifier;		

			/**
			 * First time around this won't exist...
			 */
			string productKey = string.Format("st:p:{0}", Identifier);

			if (!KeyValueStorage.TryGetKeyValue(productKey, out m_state))
			{
				m_state = KeyValueStorage.SetDictionary(productKey);
			}
			else
			{
				/**
				 * Some state already exists, so load any already stored definition
				 */
				string stateData;

				if (m_state.TryGetValue(DefinitionKey, out stateData))
				{
					object	definitionObject = JSON.Deserialise(stateData);
					var		definition 		= definitionObject as IDictionary<string, object>;

					if (definition != null)
					{
						Load(definition);
					}
				}
			}
		}

		public virtual void OnPurchased(Transaction transaction)
		{
			// For bundles...
			foreach (StoreProduct product in BundleProducts)
			{
				if (product != null)
				{
					product.OnPurchased(transaction);
				}
			}

			// This is set for consumables too, so it records that any purchase happened.
			Purchased = true;

			Log.Debug("StoreProduct: Purchased - {0}", ToString());
		}

		/// <summary>
		/// Called when a transaction for this product has been restored. 
		/// </summary>
		/// <param name="transaction">Transaction.</param>
		public virtual void OnRestored(Transaction transaction)
		{
			// For bundles...
			foreach (StoreProduct product in BundleProducts)
			{
				if (product != null)
				{
					product.OnRestored(transaction);
				}
			}

			Purchased = true;
		}

		/// <summary>
		/// Replaces the whole definition. "identifier", "category", "description" and "consumable"
		/// must be present, and "consumable" must be a bool, or this throws. Name is not read here.
		/// </summary>
		public virtual bool Load(IDictionary<string, object> definition) 
		{
			Identifier 	= definition["identifier"] as string;	
			Category 	= definition["category"] as string;
			Description = definition["description"] as string;  

			Consumable = (bool) definition["consumable"];

			if (definition.ContainsKey("subscription"))
			{
				Subscription = (bool) definition["subscription"];
			}
			else
			{
				Subscription = false;
			}

			// These are reset so a reload keeps no Purchasing objects from the previous
			// definition. UpdateStoreIdentifier then picks the default again.
			m_purchasing				= null;
			m_defaultPurchasing			= null;
			m_saleInformation 			= null;
			m_productPurchasing 		= new List<Purchasing>();
			
			Properties = new ProductProperties();

			object purchaseInformationData;

			if (definition.TryGetValue("purchaseInformation", out purchaseInformationData))
			{
				var purchaseInformationList = purchaseInformationData as List<object>;

				if (purchaseInformationList != null)
				{
					foreach (object purchaseInformationObject in purchaseInformationList)
					{
						// Entries that are not dictionaries are skipped.
						var purchaseInformation = purchaseInformationObject as Dictionary<string, object>;

						if (purchaseInformation == null)
						{
							continue;
						}

						string purchaseInfoKey = purchaseInformation["name"] as string;

						Purchasing purchasing = new Purchasing(purchaseInfoKey);

						// Identifiers for the platform.
						string[] platforms = Enum.GetNames(typeof(StoreType));

						// Platform identifiers are keyed by the exact StoreType member names. An
						// absent or null entry leaves that platform unset.
						foreach (string platform in platforms)
						{
							object product;
							StoreType storeTarget = (StoreType) Enum.Parse(typeof(StoreType), platform);

							if (purchaseInformation.TryGetValue(platform, out product))
							{
								if (product != null)
								{
									purchasing[storeTarget] = product.ToString();	
								}
							}
						}

						m_productPurchasing.Add(purchasing);
					}
				}
			}

			object propertiesData;

			if (definition.TryGetValue("properties", out propertiesData))
			{
				var properties = propertiesData as Dictionary<string, object>;

				if (properties != null)
				{
					foreach (KeyValuePair<string, object> kvp in properties)
					{
						// Every value is stored as a string. A null value throws here.
						Properties[kvp.Key] = kvp.Value.ToString();
					}
				}
			}
			
			object defaultPurchasing;

			// Without this key, the previous default identifier is kept.
			if (definition.TryGetValue("defaultPurchasing", out defaultPurchasing))
			{
				m_defaultPurchasingIdentifier.Identifier = (defaultPurchasing as string);
			}

			/**
			 * And store the key/definition in storage for later.
			 */
			m_state[IdentifierKey]	= Identifier;
			// The raw definition is cached so Construct can rebuild the product on a later run.
			m_state[DefinitionKey]	= JSON.Serialise(definition);

			UpdateStoreIdentifier();

			return true;
		}

		/// <summary>
		/// Produces the same shape that Load reads, plus "class" for subclasses.
		/// </summary>
		public virtual Dictionary<string, object> Save() 
		{
			var saveData = new Dictionary<string, object>();

			saveData["identifier"] 	= Identifier;
			saveData["category"] 	= Category;
			saveData["description"] = Description;
			saveData["consumable"] 	= Consumable;

			saveData["subscription"] = Subscription;

			// Don't save if this is the base store product
			if (typeof(StoreProduct) != this.GetType())
			{
				saveData["class"] = GetType().Name;
			}

			var purchasing = new List<object>();

			foreach (Purchasing item in ProductPurchasing)
			{
				var purchasingInfo = new Dictionary<string, object>();
				
				purchasingInfo["name"] = item.Name;

				foreach (object platform in Enum.GetValues(typeof(StoreType)))
				{				
					// Every StoreType is written, including platforms that were never set.
					purchasingInfo[platform.ToString()] = item[(StoreType)platform];
				}

				purchasing.Add(purchasingInfo);
			}

			saveData["purchaseInformation"] = purchasing;

			var properties = new Dictionary<string, object>();
			
			foreach (var p in Properties)
			{
				properties[p.Key] = p.Value;
			}

			saveData["properties"] = properties;
			
			saveData["defaultPurchasing"] = m_defaultPurchasingIdentifier.Identifier;

			return saveData;
		}

		/// <summary>
		/// Updates which purchasing is the default for this product and the currently selected purchasing.
		/// </summary>
		private void UpdateStoreIdentifier()
		{
			foreach (Purchasing purchasing in ProductPurchasing)
			{
				if (purchasing.Name == m_defaultPurchasingIdentifier.Identifier)
				{
					m_defaultPurchasing 		= purchasing;

					if (m_purchasing == null)
					{
						m_purchasing 				= purchasing;
					}

					break;
				}
			}
		}

		public override string ToString() 
		{
			return string.Format("[StoreProduct: Identifier={0}, Category={1}, Description={2}, Consumable={3}, ProductPurchasing={4}, Purchased={5}, New={6}, Discontinued={7}, PurchaseInformation={8}, DefaultPurchaseInformation={9}, Sale={10}, Subscription={11}]", Identifier, Category, Description, Consumable, ProductPurchasing, Purchased, New, Discontinued, PurchaseInformation, DefaultPurchaseInformation, Sale, Subscription);
		}

		public ProductProperties Properties = new ProductProperties();
		
		public List<StoreProduct>	BundleProducts 		= new List<StoreProduct>();
	}
}

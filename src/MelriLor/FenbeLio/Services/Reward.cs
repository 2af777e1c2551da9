/*
 * Reward holds a list of reward items plus an optional leaderboard rank range, partition and
 * identifier, all read from and written back to a string-keyed data tree. CreateFromDataTree
 * copies each key only when it is present with the right type, so absent keys leave the nullable
 * properties null. ToDataTree writes the rank and partition keys only when they have values.
 */
using System.Collections.Generic;

namespace MelriLor.FenbeLio.Services
{
	public class Reward
	{
		/// <summary>
		/// Backing list that Items returns directly, so callers that change that list change this
		/// reward.
		/// </summary>
		List<Item> m_items = new List<Item>();

		public List<Item> Items { get { return m_items; } }
		public int? MinRank { get; private set; }
		public int? MaxRank { get; private set; }
		public int? Partition { get; private set; }
		public string GUID { get; private set; }

		#region Helpers

		public static Reward CreateFromDataTree(IDictionary<string, object> dataTree)
		{
			if(dataTree != null)
			{
				Reward reward = new Reward();

				IList<object> rewardItems;
				if(Helpers.TryGetTypedValue<IList<object>>(dataTree, "items", out rewardItems)) 
				{
					for(int i = 0; i < rewardItems.Count; i++)
					{
						// Entries that are not dictionaries are skipped rather than added as empty
						// items.
						IDictionary<string, object> item = rewardItems[i] as IDictionary<string, object>;
						if(item != null)
						{
							reward.AddItem(item);
						}
					}
				}

				int minRank;
				if(Helpers.TryGetTypedValue<int>(dataTree, "lb_min_rank", out minRank))
				{
					reward.MinRank = minRank;
				}

				int maxRank;
				if(Helpers.TryGetTypedValue<int>(dataTree, "lb_max_rank", out maxRank))
				{
					reward.MaxRank = maxRank;
				}

				int partition;
				if(Helpers.TryGetTypedValue<int>(dataTree, "lb_partition", out partition))
				{
					reward.Partition = partition;
				}

				string guid;
				if(Helpers.TryGetTypedValue<string>(dataTree, "guid", out guid))
				{
					reward.GUID = guid;
				}

				return reward;
			}

			// A null tree gives a null reward, while a non-null tree always gives a reward, even
			// when no key matches.
			return null;
		} 

		public void AddItem(IDictionary<string, object> dataTree)
		{
			m_items.Add(Item.CreateFromDataTree(dataTree));
		}

		public Dictionary<string, object> ToDataTree()
		{
			Dictionary<string, object> dataTree = new Dictionary<string, object>();

			if(MinRank.HasValue)
			{
				dataTree["lb_min_rank"] = MinRank;
			}

			if(MaxRank.HasValue)
			{
				dataTree["lb_max_rank"] = MaxRank;
			}

			if(Partition.HasValue)
			{
				dataTree["lb_partition"] = Partition;
			}

			// Items are always written, as an empty list when the reward has none.
			dataTree["items"] = Items.ConvertAll(i => i.ToDataTree());

			return dataTree;
		}

		#endregion

		#region Reward Item

		public class Item
		{
			public long Type;
			public long Quantity;
			public string Data;

			public static Item CreateFromDataTree(IDictionary<string, object> dataTree)
			{
				Item item = new Item();

				// The key names read here are the same ones Item.ToDataTree writes; the quantity
				// travels under amount.
				Helpers.TryGetTypedValue<long>(dataTree, "type", out item.Type);
				Helpers.TryGetTypedValue<long>(dataTree, "amount", out item.Quantity);
				Helpers.TryGetTypedValue<string>(dataTree, "data", out item.Data);

				return item;
			}

			public Dictionary<string, object> ToDataTree()
			{
				Dictionary<string, object> dataTree = new Dictionary<string, object>();

				dataTree.Add("type", Type);
				dataTree.Add("amount", Quantity);
				dataTree.Add("data", Data);

				return dataTree;
			}
		}

		#endregion
	}
}

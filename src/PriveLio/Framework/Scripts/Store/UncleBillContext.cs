using System;

namespace PriveLio
{
	public class PlatformContext
	{
		public enum StoreType
		{
			GoogleStore,
			AmazonStore,
		}

		public string appID;
		public StoreType storeType;
	}

	public class ShopItem
	{
		public class Package
		{
			public string itemId;
			public int count;
		}

		public string id;
		public string priceID;
		public bool consumable;
		public Package[] rewards;

		public string GetPriceID()
		{
			return priceID;
		}
	}

	/// <summary>
	/// The catalog the game sells through the store.
	/// </summary>
	public class UncleBillContext
	{
		public PlatformContext.StoreType storeType;

		readonly ShopItem[] catalog =
		{
			Item("gemx900", true, "gem", 900),
			Item("gemx4950", true, "gem", 4950),
			Item("gemx10800", true, "gem", 10800),
			Item("adfree", false, "adfree", 1),
		};

		static ShopItem Item(string id, bool consumable, string rewardId, int count)
		{
			return new ShopItem
			{
				id = id,
				priceID = "com.privelio.blockjam." + id,
				consumable = consumable,
				rewards = new[] { new ShopItem.Package { itemId = rewardId, count = count } },
			};
		}

		public ShopItem GetShopItemByID(string id)
		{
			return Array.Find(catalog, item => item.id == id);
		}

		public ShopItem GetShopItemByPriceID(string priceID)
		{
			return Array.Find(catalog, item => item.priceID == priceID);
		}
	}
}

using UnityEngine;

namespace PriveLio
{
	public class InventoryItem
	{
		public string id;
		public string name;
		public int count;
	}

	/// <summary>
	/// The player's items (gem, yumyum, undo, adfree), kept in PlayerPrefs.
	/// </summary>
	public static class Wallet
	{
		const string KEY_PREFIX = "Wallet.";

		public static event Callback<InventoryItem, int> itemChangedCallback;

		public static int GetItemCount(string id)
		{
			return PlayerPrefs.GetInt(KEY_PREFIX + id, 0);
		}

		public static InventoryItem Get(string id)
		{
			if (!PlayerPrefs.HasKey(KEY_PREFIX + id))
				return null;
			return new InventoryItem { id = id, name = id, count = GetItemCount(id) };
		}

		public static void Gain(string id, int count, Callback<InventoryItem> callback = null)
		{
			InventoryItem item = Set(id, GetItemCount(id) + count);
			if (callback != null)
				callback(item);
		}

		public static void Gain(ShopItem shopItem)
		{
			foreach (ShopItem.Package reward in shopItem.rewards)
				Gain(reward.itemId, reward.count);
		}

		public static bool Use(string id, int count)
		{
			int have = GetItemCount(id);
			if (have < count)
				return false;

			Set(id, have - count);
			return true;
		}

		public static void Save()
		{
			PlayerPrefs.Save();
		}

		static InventoryItem Set(string id, int count)
		{
			PlayerPrefs.SetInt(KEY_PREFIX + id, count);
			var item = new InventoryItem { id = id, name = id, count = count };
			if (itemChangedCallback != null)
				itemChangedCallback(item, count);
			return item;
		}
	}
}

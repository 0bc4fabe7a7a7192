using System;
using System.IO;
using System.Reflection;
using System.Text.Json;

namespace PriveLio.Store
{
	/// <summary>
	/// The promotion schedules that ship with the game: the gift plan running now.
	/// </summary>
	public static class PromotionPlanner
	{
		public class Plan
		{
			public class Item
			{
				public string item;
			}

			public string name;
			public DateTime begin;
			public DateTime end;
			public Item[] items;
		}

		static Plan[] schedules = new Plan[0];

		public static void LoadSchedules(Action<bool> callback)
		{
			bool success;
			try
			{
				using (Stream s = Assembly.GetExecutingAssembly().GetManifestResourceStream("promotion_schedules.json"))
					schedules = JsonSerializer.Deserialize<Plan[]>(s, new JsonSerializerOptions { IncludeFields = true });
				success = true;
			}
			catch (Exception e)
			{
				UnityEngine.Debug.LogWarning("PromotionPlanner: " + e.Message);
				success = false;
			}

			if (callback != null)
				callback(success);
		}

		public static Plan CurrentGift
		{
			get { return Array.Find(schedules, p => p.begin <= DateTime.Now && DateTime.Now < p.end); }
		}
	}
}

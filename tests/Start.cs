using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts the game through the player, on a prefs file of the test's own.
/// </summary>
public static class Start
{
	public static void Fresh(bool firstRun = false)
	{
		PlayerPrefs.FilePath = Path.Combine(Path.GetTempPath(), "blockjam-test-prefs.json");
		PlayerPrefs.DeleteAll();
		if (!firstRun)
		{
			PlayerPrefs.SetInt("FINISH_TUTORIAL", 1);
			PlayerPrefs.SetInt("PromotionPlanner.welcome_gift", 1);
		}
		PlayerPrefs.Save();
		Again();
	}

	/** starts again from what the prefs file holds */
	public static void Again()
	{
		Game.Start();
		Game.Wait(3f);
	}

	public static BlockJam Classic()
	{
		Fresh();
		Assert.True(Game.Press("OnClickPlayClassic"));
		Game.Wait(2f);
		return Game.Find<BlockJam>();
	}

	public static void NoExceptions()
	{
		Assert.Empty(Engine.Exceptions.Select(e => e.ToString()));
	}
}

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
	public static void Fresh(bool firstRun = false, bool gift = false)
	{
		PlayerPrefs.FilePath = Path.Combine(Path.GetTempPath(), "blockjam-test-prefs.json");
		PlayerPrefs.DeleteAll();
		PriveLio.SocialInfoReporter.bestScores.Clear();
		PriveLio.SocialInfoReporter.achievements.Clear();
		if (!firstRun) PlayerPrefs.SetInt("FINISH_TUTORIAL", 1);
		if (!gift) PlayerPrefs.SetInt("PromotionPlanner.welcome_gift", 1);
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
		return ClassicAgain();
	}

	/** from the main screen into a Classic game, on the prefs set so far */
	public static BlockJam ClassicAgain()
	{
		PlayerPrefs.Save();
		Again();
		Assert.True(Game.Press("OnClickPlayClassic"));
		Game.Wait(2f);
		return Game.Find<BlockJam>();
	}

	public static void SideMenu()
	{
		Assert.True(Game.Press("OnDownSideMenuOnOffButton"));
		Game.Wait(1f);
	}

	public static void NoExceptions()
	{
		Assert.Empty(Engine.Exceptions.Select(e => e.ToString()));
	}
}

/// <summary>
/// Boards set up through the game's own NewGameForUndo: a plan of tiles and the tray's blocks.
/// </summary>
public static class Boards
{
	/** 10x10: each tile BASIC and filled unless tile(x, y) says otherwise: {type, blockType, hasBlock} */
	public static int[][] Plan(System.Func<int, int, int[]> tile)
	{
		var plan = new int[100][];
		for (int y = 0; y < 10; y++)
			for (int x = 0; x < 10; x++)
				plan[y * 10 + x] = tile(x, y) ?? new[] { 1, 0, 1 };
		return plan;
	}

	public static readonly int[] Empty = { 1, 0, 0 };

	/** disabled tiles on the diagonal and beside (0,0): no row or column of the board can complete */
	public static int[] NoLine(int x, int y) { return x == y || x + y == 1 ? Disabled : null; }
	public static readonly int[] Disabled = { 2, 0, 0 };

	/** a board where, once a single tile goes on (0,0) at this score, nothing fits: the game ends */
	public static void EndGame(BlockJam game, int score)
	{
		game.NewGameForUndo(10, 10, Plan((x, y) => x == 0 && y == 0 ? Empty : NoLine(x, y)), new[] { new[] { 0, 0 } }, score, game.CurrentGainedGem);
		Game.Wait(0.5f);
		Game.Place(game, 1, 0, 0);
		Game.Wait(5f);
	}

	public static void Set(BlockJam game, int[][] plan, params int[] trayTypes)
	{
		int[][] tray = System.Array.ConvertAll(trayTypes, t => new[] { t, 0 });
		game.NewGameForUndo(10, 10, plan, tray, game.CurrentScore, game.CurrentGainedGem);
		Game.Wait(0.5f);
	}
}

using System.Linq;
using PriveLio;
using UnityEngine;
using Xunit;

public class SaveTests
{
	static string[] Tray(BlockJam game) { return game.blockManager.Blocks.Select(b => b.Type + "/" + b.Rotation).ToArray(); }
	static int[] Filled(BlockJam game) { return game.board.Tiles.Where(t => t.HasBlock).Select(t => t.Index).ToArray(); }

	[Fact]
	public void AGameLeftMidwayIsRestoredOnTheNextStart_HomeClearsIt()
	{
		BlockJam game = Start.Classic();
		Game.Place(game, 1, 0, 0);
		Game.Place(game, 1, 5, 5);
		int score = game.CurrentScore, seed = BMTool.Seed;
		int[] filled = Filled(game);
		string[] tray = Tray(game);
		Application.Quit();

		Start.Again();
		Assert.Equal("PlayScene", Scene.CurrentSceneName());
		game = Game.Find<BlockJam>();
		Assert.Equal(score, game.CurrentScore);
		Assert.Equal(filled, Filled(game));
		Assert.Equal(tray, Tray(game));
		Assert.Equal(seed, BMTool.Seed);

		Start.SideMenu();
		Assert.True(Game.Press("OnClickHome"));
		Assert.True(Game.Press("OnClickOk"));
		Game.Wait(2f);
		Application.Quit();
		Start.Again();
		Assert.Equal("MainScene", Scene.CurrentSceneName());
		Start.NoExceptions();
	}

	[Fact]
	public void TheOlderSaveRecordIsMigratedOnce()
	{
		Start.Fresh();
		PlayerPrefs.DeleteKey("InstantSaveMigration");
		PlayerPrefs.DeleteKey("BlockJam_Save");
		PlayerPrefs.SetString(Data.GameData.SAVE_KEY, "{\"isBlackTheme\":true,\"unlockBombMode\":true,\"savefirstSeed\":42}");
		PlayerPrefs.Save();

		Start.Again();

		Data.InstantSave save = DataContainer<Data.Root>.Data.instantSaveData;
		Assert.True(save.isBlackTheme && save.unlockBombMode);
		Assert.Equal(42, save.savefirstSeed);
		Assert.Equal("Black", BMThemeHelper.ThemeName);
		Assert.Equal("MainScene", Scene.CurrentSceneName());
	}
}

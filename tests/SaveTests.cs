using System.Linq;
using System.Text.Json;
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
	public void TheOlderSaveRecordIsMigrated_ItsGameInProgressComesBack()
	{
		Start.Fresh();
		PlayerPrefs.DeleteKey("InstantSaveMigration");
		PlayerPrefs.DeleteKey("BlockJam_Save");
		var old = new Data.SaveData
		{
			isBlackTheme = true, unlockBombMode = true, savefirstSeed = 42, saveCurrentScore = 1234, saveBoardSize = new[] { 10, 10 },
			saveBoardState = Boards.Plan((x, y) => y == 0 && x < 3 ? null : Boards.Empty), saveBlockManagerState = new[] { new[] { 0, 0 }, new[] { 1, 0 }, new[] { 2, 0 } },
		};
		PlayerPrefs.SetString(Data.GameData.SAVE_KEY, JsonSerializer.Serialize(old, new JsonSerializerOptions { IncludeFields = true }));
		PlayerPrefs.Save();

		Start.Again();

		Data.InstantSave save = DataContainer<Data.Root>.Data.instantSaveData;
		Assert.True(save.isBlackTheme && save.unlockBombMode);
		Assert.Equal(42, save.savefirstSeed);
		Assert.Equal("Black", BMThemeHelper.ThemeName);
		Assert.Equal("PlayScene", Scene.CurrentSceneName());
		BlockJam game = Game.Find<BlockJam>();
		Assert.Equal(1234, game.CurrentScore);
		Assert.Equal(new[] { 0, 1, 2 }, Filled(game));
		Assert.Equal(6, game.blockManager.Blocks.Count);
	}
}

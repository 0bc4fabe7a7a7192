using System.Linq;
using PriveLio;
using UnityEngine;
using Xunit;

public class BombTests
{
	[Fact]
	public void AClassicGameOf10000UnlocksBomb_TheFirstBombGameShowsItsTutorial()
	{
		BlockJam game = Start.Classic();
		Start.SideMenu();
		Assert.True(Game.Press("OnClickHome"));
		Assert.True(Game.Press("OnClickOk"));
		Game.Wait(2f);
		Assert.True(Game.Press("OnClickPlayBombMode"));
		Assert.Equal(new[] { "LockedPopup" }, Scene.OpenPopupNames());
		Assert.True(Game.Press("OnClickClose"));
		Assert.True(Game.Press("OnClickPlayClassic"));
		Game.Wait(2f);

		game = Game.Find<BlockJam>();
		Boards.EndGame(game, 9990);
		Assert.Equal(new[] { "ResultPopup", "UnlockModePopup" }, Scene.OpenPopupNames());
		Assert.True(DataContainer<Data.Root>.Data.instantSaveData.unlockBombMode);
		Assert.True(Game.Press("OnClickClose"));
		Assert.True(Game.Press("OnClickHome"));
		Game.Wait(2f);

		Assert.True(Game.Press("OnClickPlayBombMode"));
		Game.Wait(2f);
		Assert.Equal("PlayScene", Scene.CurrentSceneName());
		Assert.Equal(BJConst.GAME_MODE.BOMB, Game.Find<BlockJam>().GameMode);
		Assert.Equal(new[] { "ModeTutorialPopup" }, Scene.OpenPopupNames());
		Assert.True(Game.Press("OnClickClose"));
		Assert.True(PlayerPrefs.HasKey("FINISH_TUTORIAL_BOMB"));
		Start.NoExceptions();
	}

	[Fact]
	public void BombsComeOnTheFifthPlacement_ADefusedOneIsCounted_OneAtZeroEndsTheGame_RetryIsPlayable()
	{
		Start.Fresh();
		PlayerPrefs.SetInt("FINISH_TUTORIAL_BOMB", 1);
		PlayerPrefs.SetInt("GAMEMODE", 1);
		DataContainer<Data.Root>.Data.instantSaveData.unlockBombMode = true;
		Assert.True(Game.Press("OnClickPlayBombMode"));
		Game.Wait(2f);
		BlockJam game = Game.Find<BlockJam>();

		Boards.Set(game, Boards.Plan((x, y) => y == 0 && x < 3 ? null : Boards.Empty), 0, 0, 0);
		DataContainer<Data.Root>.Data.instantSaveData.placedBlockCount = 4;
		Game.Place(game, 1, 9, 9);
		Assert.Equal(1, game.board.Tiles.Count(t => t.HasBomb));
		Assert.Equal(9, game.board.Tiles.First(t => t.HasBomb).BombTimer);

		Boards.Set(game, Boards.Plan((x, y) => y > 0 || x == 0 ? Boards.Empty : x == 5 ? new[] { 1, 0, 1, 9 } : null), 0, 0, 0);
		Game.Place(game, 1, 0, 0);
		Assert.Equal(0, game.board.Tiles.Count(t => t.HasBomb));
		Assert.Equal(1, PlayerPrefs.GetInt("ACHIEVEMENT_REMOVED_BOMB_COUNT"));

		int[][] plan = Boards.Plan((x, y) => y == 0 && x < 3 ? null : Boards.Empty);
		plan[1] = new[] { 1, 0, 1, 1 };
		Boards.Set(game, plan, 0, 0, 0);
		Game.Place(game, 1, 9, 9);
		Assert.Contains("\"BOOOOOM!\"", Game.Screen());
		Game.Wait(4f);
		Assert.Equal(new[] { "ResultPopup" }, Scene.OpenPopupNames());
		Assert.Contains("\"Bomb Explodes!\"", Game.Screen());

		Assert.True(Game.Press("OnClickRetry"));
		Game.Wait(1f);
		Assert.Equal(0, game.board.Tiles.Count(t => t.HasBomb));
		Game.Place(game, 1, 5, 5);
		Assert.True(game.CurrentScore > 0);
		Start.NoExceptions();
	}

	[Fact]
	public void BombsLeftOnTheBoardOfAGameLeftForHomeDoNotKeepBombsFromTheNextGame()
	{
		Start.Fresh();
		PlayerPrefs.SetInt("FINISH_TUTORIAL_BOMB", 1);
		DataContainer<Data.Root>.Data.instantSaveData.unlockBombMode = true;
		Assert.True(Game.Press("OnClickPlayBombMode"));
		Game.Wait(2f);
		Boards.Set(Game.Find<BlockJam>(), Boards.Plan((x, y) => y == 0 && x < 4 ? new[] { 1, 0, 1, 9 } : Boards.Empty), 0, 0, 0);
		Start.SideMenu();
		Assert.True(Game.Press("OnClickHome"));
		Assert.True(Game.Press("OnClickOk"));
		Game.Wait(2f);

		Assert.True(Game.Press("OnClickPlayBombMode"));
		Game.Wait(2f);
		BlockJam game = Game.Find<BlockJam>();
		DataContainer<Data.Root>.Data.instantSaveData.placedBlockCount = 4;
		Game.Place(game, 1, 5, 5);
		Assert.Equal(1, game.board.Tiles.Count(t => t.HasBomb));
		Start.NoExceptions();
	}
}

using System.Linq;
using PriveLio;
using UnityEngine;
using Xunit;

public class PlusTests
{
	[Fact]
	public void TheTwentiethEndedGameUnlocksPlus_APlusGameDealsPlusShapesAndKeepsItsOwnHighScore()
	{
		Start.Fresh();
		PlayerPrefs.SetInt("PLAYED_GAME_COUNT", 19);
		PlayerPrefs.SetInt("HIGHSCORE_AMOUNT", 5000);
		Assert.True(Game.Press("OnClickPlayPlusMode"));
		Assert.Contains("\"19 / 20\"", Game.Screen());
		Assert.True(Game.Press("OnClickClose"));

		Assert.True(Game.Press("OnClickPlayClassic"));
		Game.Wait(2f);
		BlockJam game = Game.Find<BlockJam>();
		Boards.EndGame(game, 0);
		Assert.Equal(new[] { "ResultPopup", "UnlockModePopup" }, Scene.OpenPopupNames());
		Assert.True(DataContainer<Data.Root>.Data.instantSaveData.unlockPlusMode);
		Assert.True(Game.Press("OnClickClose"));
		Assert.True(Game.Press("OnClickHome"));
		Game.Wait(2f);

		Assert.True(Game.Press("OnClickPlayPlusMode"));
		Game.Wait(2f);
		Assert.Equal(new[] { "ModeTutorialPopup" }, Scene.OpenPopupNames());
		Assert.True(Game.Press("OnClickClose"));
		Assert.True(PlayerPrefs.HasKey("FINISH_TUTORIAL_PLUS"));
		Assert.Equal("bgm_plus", BMSoundHelper.CurrentBGM);

		game = Game.Find<BlockJam>();
		Boards.Set(game, Boards.Plan((x, y) => Boards.Empty), 6, 7, 8);
		Assert.Equal(new[] { 5, 5, 6 }, game.blockManager.Blocks.Take(3).Select(b => b.Tiles.Count));
		Assert.Equal(BJConst.COLOR_PLUSMODE[6], game.blockManager.Blocks[0].Tiles[0].bg.color);

		Boards.Set(game, Boards.Plan((x, y) => Boards.Empty), 2, 5, 0);
		Game.Wait(15.3f);
		Assert.Equal(new[] { false, true, false }, game.blockManager.Blocks.Take(3).Select(b => b.transform.localScale.x > BJConst.BLOCK_GEN_SIZE.x));

		Boards.EndGame(game, 0);
		Assert.Equal(10, PlayerPrefs.GetInt("HIGHSCORE_PLUS_AMOUNT"));
		Assert.Equal(5000, PlayerPrefs.GetInt("HIGHSCORE_AMOUNT"));
		Start.NoExceptions();
	}
}

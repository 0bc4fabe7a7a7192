using System.Linq;
using UnityEngine;
using Xunit;

public class SideMenuTests
{
	[Fact]
	public void RestartThroughTheWarningGivesANewGame_ASwitchIsKeptOnTheNextStart_BackOnTheMainSceneQuits()
	{
		BlockJam game = Start.Classic();
		Game.Place(game, 1, 0, 0);
		Assert.True(game.CurrentScore > 0);

		Start.SideMenu();
		Assert.True(Game.Press("OnClickRestart"));
		Assert.Equal(new[] { "WarningPopup" }, Scene.OpenPopupNames());
		Assert.True(Game.Press("OnClickOk"));
		Game.Wait(1f);
		Assert.Equal(0, game.CurrentScore);
		Assert.Equal(0, game.board.Tiles.Count(t => t.HasBlock));

		Start.SideMenu();
		Assert.True(Game.Press("UpdateStateBGM"));
		Assert.False(BMSoundHelper.EnableBGM);
		Assert.Null(BMSoundHelper.CurrentBGM);
		Start.SideMenu();
		Assert.False(Game.Find<SideMenuOverlayHandler>().IsShowing);
		Application.Quit();

		Start.Again();
		Assert.False(BMSoundHelper.EnableBGM);
		Assert.Equal("PlayScene", Scene.CurrentSceneName());
		Game.Back();
		Assert.True(Game.Press("OnClickOk"));
		Game.Wait(2f);
		Assert.Equal("MainScene", Scene.CurrentSceneName());
		Game.Back();
		Assert.Equal(new[] { "WarningPopup" }, Scene.OpenPopupNames());
		Assert.True(Game.Press("OnClickOk"));
		Assert.True(Application.isQuitting);
		Start.NoExceptions();
	}
}

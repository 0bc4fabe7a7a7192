using System.Linq;
using UnityEngine;
using Xunit;

public class TutorialTests
{
	[Fact]
	public void BothMissionsCompletedByDrags_PlayClosesItAndTheNextStartSkipsIt_AboutShowsItAgain()
	{
		Start.Fresh(firstRun: true);
		Assert.True(Game.Press("OnClickNextPage"));
		Assert.True(Game.Press("OnClickTheme", 2));
		Assert.Equal("Black", BMThemeHelper.ThemeName);

		BlockJam tutorial = Game.Find<BlockJam>();
		Assert.True(tutorial.isTutorialMode);
		Assert.Equal(5, tutorial.board.Width);
		Assert.Equal(5, tutorial.board.Tiles.Count(t => t.CanPlaceBlock));

		Game.Place(tutorial, 2, 0, 0);
		Assert.Equal(0, tutorial.CurrentScore);
		Game.Place(tutorial, 1, 0, 2);
		Game.Place(tutorial, 1, 3, 2);
		Assert.Contains("\"Great!\"", Game.Screen());
		Game.Place(tutorial, 1, 0, 2);
		Assert.Equal(0, tutorial.board.Tiles.Count(t => t.HasBlock));
		Game.Wait(3f);

		Assert.Equal(new[] { 2, 7, 12, 17, 22 }, tutorial.board.Tiles.Where(t => t.CanPlaceBlock).Select(t => t.Index));
		Game.Place(tutorial, 1, 2, 0);
		Game.Place(tutorial, 1, 2, 3);
		Game.Wait(3f);

		Assert.True(Game.Press("OnClickPlay"));
		Assert.Empty(Scene.OpenPopupNames());
		PlayerPrefs.Save();
		Start.Again();
		Assert.Empty(Scene.OpenPopupNames());

		Start.SideMenu();
		Assert.True(Game.Press("OnClickAbout"));
		Assert.True(Game.Press("OnClickTutorials"));
		Assert.Equal(new[] { "TutorialPopup" }, Scene.OpenPopupNames());
		Start.NoExceptions();
	}
}

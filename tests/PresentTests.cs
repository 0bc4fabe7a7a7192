using PriveLio;
using UnityEngine;
using Xunit;

public class PresentTests
{
	[Fact]
	public void ARequestedGiftPreparesForADay_WhenDueTheMainSceneOffersIt_OpeningTheBoxGivesAYumyum()
	{
		Start.Fresh();
		PlayerPrefs.SetInt("FINISH_TUTORIAL_YUMYUM", 1);
		BlockJam game = Start.ClassicAgain();
		Boards.EndGame(game, 0);

		Assert.True(Game.Press("OnClickPresent"));
		Assert.Equal(new[] { "ResultPopup", "PresentPopup" }, Scene.OpenPopupNames());
		Assert.DoesNotContain("UpdateStateNotification", Game.Screen());
		Assert.True(Game.Press("OnClickRequest"));
		Assert.Equal(BJConst.FREEGIFT_STATE.PREPARING, BJHelper.GetCurrentPresentState());
		Assert.Contains("\"23\"", Game.Screen());
		Assert.Single(Alarm.registered);
		Assert.True(Game.Press("UpdateStateNotification"));
		Assert.Equal((int)Flag.OFF, PlayerPrefs.GetInt("NEED_NOTIFICATION"));
		Assert.Empty(Alarm.registered);
		Assert.True(Game.Press("UpdateStateNotification"));
		Assert.Equal((int)Flag.ON, PlayerPrefs.GetInt("NEED_NOTIFICATION"));
		Assert.Single(Alarm.registered);
		Assert.True(Game.Press("OnClickOkFromPrepareing"));

		BMRegenTimer.AddDays("PRESENT_TRAGET_DATE", -1);
		Assert.True(Game.Press("OnClickHome"));
		Game.Wait(3f);
		Assert.Equal(new[] { "PresentPopup" }, Scene.OpenPopupNames());
		Assert.True(Game.Press("OnClickOpen"));
		Assert.True(Game.Press("OnClickOpen"));
		Game.Wait(2f);

		Assert.Equal(1, Wallet.GetItemCount("yumyum"));
		Assert.False(BMRegenTimer.HasKey("PRESENT_TRAGET_DATE"));
		Assert.Contains("\"You got a Yum Yum!\"", Game.Screen());
		Start.NoExceptions();
	}
}

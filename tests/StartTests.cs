using PriveLio;
using UnityEngine;
using Xunit;

public class StartTests
{
	[Fact]
	public void AFirstStartReachesTheMainSceneWithTheSideMenuAndTheTutorial_TheGiftIsGivenOnce()
	{
		Start.Fresh(firstRun: true, gift: true);

		Assert.Equal("MainScene", Scene.CurrentSceneName());
		Assert.NotNull(SingletonMonoBehaviour<SideMenuOverlayHandler>.Instance);
		Assert.Equal(new[] { "TutorialPopup", "GiftPopup" }, Scene.OpenPopupNames());
		Assert.Equal("bgm_classic", BMSoundHelper.CurrentBGM);
		MainSceneHandler main = Game.Find<MainSceneHandler>();
		Assert.True(main.bombModeLock.activeSelf && main.plusModeLock.activeSelf);
		Assert.Equal(TMFace.STATE.SLEEP, main.face.CurrentState);
		Assert.Equal("INSTALLED|1.4.7", PlayerPrefs.GetString("INSTALL_DATA"));

		Assert.True(Game.Press("OnClickClaim"));
		Assert.Equal(900, Wallet.GetItemCount("gem"));
		PlayerPrefs.Save();

		Start.Again();
		Assert.Equal(new[] { "TutorialPopup" }, Scene.OpenPopupNames());
		Assert.Equal(900, Wallet.GetItemCount("gem"));
		Start.NoExceptions();
	}

	[Fact]
	public void AnOlderInstallStartingAsThisVersionGetsItsUndosAndTheUpdateNotice()
	{
		Start.Fresh();
		PlayerPrefs.SetString("lastPlayed", "yes");
		PlayerPrefs.SetString("INSTALL_DATA", "INSTALLED|1.4.1");
		PlayerPrefs.Save();

		Start.Again();

		Assert.Contains("UpdateNoticePopup", Scene.OpenPopupNames());
		Assert.Equal("UPDATED|1.4.7", PlayerPrefs.GetString("INSTALL_DATA"));
		Assert.Equal(BJConst.MAX_UNDO_COUNT_PER_PLAY, DataContainer<Data.Root>.Data.instantSaveData.useableUndoCount);
	}
}

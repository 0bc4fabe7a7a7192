using PriveLio;
using UnityEngine;
using Xunit;

public class StoreTests
{
	[Fact]
	public void AYumyumPackBoughtWithGemsChangesBothCounts_AGemPackThroughBillingGrantsNothing()
	{
		Start.Fresh();
		Wallet.Gain("gem", 150);
		PlayerPrefs.Save();
		Start.Again();
		Start.SideMenu();
		Assert.True(Game.Press("OnClickStore"));
		Game.Wait(1f);
		Assert.Contains("\"150\"", Game.Screen());

		Assert.True(Game.Press("OnClickBuyYumYum"));
		Assert.Contains("\"Yum Yum x3\"", Game.Screen());
		Assert.True(Game.Press("OnClickOk"));
		Assert.Equal(50, Wallet.GetItemCount("gem"));
		Assert.Equal(3, Wallet.GetItemCount("yumyum"));

		Assert.True(Game.Press("OnClickBuyYumYum", 2));
		Assert.Equal(new[] { "StorePopup" }, Scene.OpenPopupNames());
		Assert.Equal(50, Wallet.GetItemCount("gem"));

		Assert.True(Game.Press("OnClickGemTab"));
		Assert.True(Game.Press("OnClickBuyGem900"));
		Assert.Equal(50, Wallet.GetItemCount("gem"));
		Assert.True(Game.Press("OnClickClose"));
		Assert.False(Scene.IsCurtain());
		Start.NoExceptions();
	}
}

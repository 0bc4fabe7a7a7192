using PriveLio;
using UnityEngine;
using Xunit;

public class YumyumTests
{
	static void Feed(BlockJam game, int n)
	{
		Camera cam = game.cam;
		Vector3 from = cam.WorldToScreenPoint(game.blockManager.Blocks[n - 1].Tiles[0].transform.position);
		Game.Drag(from, cam.WorldToScreenPoint(game.yumyum.transform.position + new Vector3(0, -1.9f, 0)));
		Game.Wait(1.5f);
	}

	[Fact]
	public void AFedBlockIsReplacedByOneTileAndTheCountsDrop_WithAnEmptyWalletTheStoreOpens()
	{
		Start.Fresh();
		PlayerPrefs.SetInt("FINISH_TUTORIAL_YUMYUM", 1);
		Wallet.Gain("yumyum", 2);
		BlockJam game = Start.ClassicAgain();
		Boards.Set(game, Boards.Plan((x, y) => Boards.Empty), 8, 8, 8);

		Feed(game, 2);

		Block fed = game.blockManager.Blocks[1];
		Assert.Equal(BJConst.BLOCK_TYPE.B0, fed.Type);
		Assert.Single(fed.Tiles);
		Assert.Equal(1, Wallet.GetItemCount("yumyum"));
		Assert.Equal(2, DataContainer<Data.Root>.Data.instantSaveData.useableYumyumCount);
		Assert.Equal("1", game.yumyum.itemCountLabel.text);
		Assert.Equal(0, game.CurrentScore);

		Wallet.Use("yumyum", 1);
		Feed(game, 1);
		Assert.Equal(BJConst.BLOCK_TYPE.B8, game.blockManager.Blocks[0].Type);
		Assert.Equal(new[] { "StorePopup" }, Scene.OpenPopupNames());
		Start.NoExceptions();
	}
}

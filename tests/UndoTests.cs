using System.Linq;
using PriveLio;
using UnityEngine;
using Xunit;

public class UndoTests
{
	[Fact]
	public void APlacedBlockIsUndoneToTheBoardTrayAndScoreOfBefore_AndTheUndoItemIsSpent()
	{
		Start.Fresh();
		Wallet.Gain("undo", 1);
		BlockJam game = Start.ClassicAgain();
		var trayBefore = game.blockManager.Blocks.Take(3).Select(b => b.Type + "/" + b.Rotation).ToArray();
		Assert.False(Game.Press("OnClickCanUndo"));

		Game.Place(game, 1, 0, 0);
		Assert.True(game.CurrentScore > 0);

		Assert.True(Game.Press("OnClickCanUndo"));
		Assert.Equal(new[] { "ConfirmPopup" }, Scene.OpenPopupNames());
		Assert.True(Game.Press("OnClickOk"));
		Game.Wait(1f);

		Assert.Equal(0, game.CurrentScore);
		Assert.Equal(0, game.board.Tiles.Count(t => t.HasBlock));
		Assert.Equal(trayBefore, game.blockManager.Blocks.Take(3).Select(b => b.Type + "/" + b.Rotation).ToArray());
		Assert.Equal(0, Wallet.GetItemCount("undo"));
		Assert.Equal(2, DataContainer<Data.Root>.Data.instantSaveData.useableUndoCount);

		Assert.True(Game.Press("OnClickCanNotUndo"));
		Assert.Equal(new[] { "StorePopup" }, Scene.OpenPopupNames());
		Start.NoExceptions();
	}
}

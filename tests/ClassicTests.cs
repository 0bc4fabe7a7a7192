using System.Linq;
using PriveLio;
using UnityEngine;
using Xunit;

public class ClassicTests
{
	[Fact]
	public void APlacedBlockScoresTenATileAndFillsItsTiles()
	{
		BlockJam game = Start.Classic();
		Block block = game.blockManager.Blocks[0];
		int tiles = block.TileCount;
		int[,] shape = block.Matrix;
		var cells = Enumerable.Range(0, 100).Where(i => i / 10 < shape.GetLength(0) && i % 10 < shape.GetLength(1) && shape[i / 10, i % 10] == 1);
		Assert.Equal(100, game.board.Tiles.Count);

		Game.Place(game, 1, 0, 0);

		Assert.Equal(tiles * 10, game.CurrentScore);
		Assert.Equal(cells.ToArray(), game.board.Tiles.Where(t => t.HasBlock).Select(t => t.Index).ToArray());
		Assert.Equal(3, game.blockManager.Blocks.Take(3).Count(b => b.State == RECYCLE_STATE.OCCUPIED));
		Start.NoExceptions();
	}

	[Fact]
	public void ADoubleLineScoresAndGivesAGem_AGameWithoutMovesEndsInTheResult_RetryGivesAFreshBoard()
	{
		BlockJam game = Start.Classic();
		// a row and a column, both missing tile (0,0)
		Boards.Set(game, Boards.Plan((x, y) => x == 0 && y == 0 ? Boards.Empty : (x == 0 || y == 0) ? null : Boards.Empty), 0, 8, 8);

		Game.Place(game, 1, 0, 0);

		Assert.Equal(10 + 300, game.CurrentScore);
		Assert.Equal(1, game.CurrentGainedGem);
		Assert.Equal(0, game.board.Tiles.Count(t => t.HasBlock));
		Assert.Contains("\"+310\"", Game.Screen());

		Boards.EndGame(game, game.CurrentScore);

		Assert.Equal(new[] { "ResultPopup" }, Scene.OpenPopupNames());
		string screen = Game.Screen();
		Assert.Contains("\"OUT OF MOVES!\"", screen);
		Assert.Contains("\"Best  320\"", screen);
		Assert.Equal(320, PlayerPrefs.GetInt("HIGHSCORE_AMOUNT"));
		Assert.Equal(1, Wallet.GetItemCount("gem"));
		Assert.Equal(320L, SocialInfoReporter.bestScores["com.privelio.blockjam.highscore"]);
		Assert.True(SocialInfoReporter.achievements.ContainsKey("com.privelio.blockjam.achievement.duo"));

		Assert.True(Game.Press("OnClickRetry"));
		Game.Wait(1f);
		Assert.Empty(Scene.OpenPopupNames());
		Assert.Equal(0, game.CurrentScore);
		Assert.Equal(0, game.board.Tiles.Count(t => t.HasBlock));
		Start.NoExceptions();
	}

	[Fact]
	public void ABlockDroppedOverAFilledTileGoesBackToItsSeat()
	{
		BlockJam game = Start.Classic();
		Boards.Set(game, Boards.Plan((x, y) => y == 0 ? null : Boards.Empty), 0, 8, 8);
		Vector3 seat = game.blockManager.Blocks[0].transform.position;

		Game.Place(game, 1, 3, 0);

		Assert.Equal(0, game.CurrentScore);
		Assert.True(Vector3.Distance(seat, game.blockManager.Blocks[0].transform.position) < 0.01f);
		Start.NoExceptions();
	}
}

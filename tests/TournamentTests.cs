using System;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using UnityEngine;
using Xunit;

public class TournamentTests
{
	static int FreePort()
	{
		var l = new TcpListener(IPAddress.Loopback, 0);
		l.Start();
		int port = ((IPEndPoint)l.LocalEndpoint).Port;
		l.Stop();
		return port;
	}

	/** steps frames until the condition holds, letting the server answer in real time */
	static void WaitFor(Func<bool> condition)
	{
		var clock = Stopwatch.StartNew();
		while (!condition() && clock.Elapsed.TotalSeconds < 20)
		{
			Engine.Step();
			System.Threading.Thread.Sleep(2);
		}
		Assert.True(condition());
	}

	/** a score sent to the server's save API as another player's game would send it */
	static void Seed(System.Net.Http.HttpClient http, GameServer server, string mode, string player, int points)
	{
		string table = "blockjam_weekly_" + mode + "_" + BJTournament.GetBaseDateOfWeek(DateTime.UtcNow.AddDays(-7)).ToString("yyMMdd");
		string body = "{\"table\":\"" + table + "\",\"playerid\":\"" + player + "\",\"playername\":\"" + player + "\",\"points\":" + points + ",\"allowduplicates\":false}";
		Assert.True(http.PostAsync(server.Address + "leaderboards/save", new System.Net.Http.StringContent(body)).Result.IsSuccessStatusCode);
	}

	[Fact]
	public void OfflineTheRankingAsksForANetwork_LastWeeksWinnersShowOnTheirModesTab_ASavedScoreShowsUpInTheRankingWithThePlayersCard()
	{
		BlockJam game = Start.Classic();
		Start.SideMenu();
		Assert.True(Game.Press("OnClickLeaderBoard"));
		Assert.Contains("Please check your network connection", Game.Screen());
		Assert.True(Game.Press("OnClickClose"));
		Assert.True(Game.Press("OnClickCloseArea"));
		Game.Wait(1f);

		using (var server = new GameServer(FreePort()))
		{
			Environment.SetEnvironmentVariable("BLOCKJAM_SERVER", server.Address);
			try
			{
				PlayerPrefs.SetString("PLAYER_ID", "Tester_1");
				Boards.EndGame(game, 1230);
				var http = new System.Net.Http.HttpClient();
				Seed(http, server, "classic", "ClassicChamp", 900);
				Seed(http, server, "classic", "ClassicSecond", 800);
				Seed(http, server, "bomb", "BombChamp", 700);
				Seed(http, server, "bomb", SystemInfo.deviceUniqueIdentifier, 100);
				string rank = server.Address + "support/leaderboard/blockjam/weekly_rank.php?playerid=" + SystemInfo.deviceUniqueIdentifier;
				WaitFor(() => http.GetStringAsync(rank).Result.Contains("1240"));
				Assert.True(Game.Press("OnClickLeaderboard"));
				WaitFor(() => Game.Screen().Contains("\"ClassicChamp\""));
				Assert.True(Game.Press("OnClickWinnerBombTab"));
				Assert.Contains("\"BombChamp\"", Game.Screen());
				Assert.DoesNotContain("ClassicChamp", Game.Screen());
				Assert.True(Game.Press("OnClickViewWinnerOK"));
				WaitFor(() => Game.Screen().Contains("\"Tester_1\"") && Game.Screen().Contains("\"1,240\""));
				Assert.Contains("\"#1\"", Game.Screen());

				Assert.True(Game.Press("OnClickEditPlayerName"));
				Assert.True(Game.Press("OnClickEditName"));
				Assert.True(Game.Press("OnClicCloseArea"));
				Assert.True(Game.Press("OnClickClose"));
				Assert.DoesNotContain("EditPlayerNamePopup", Scene.OpenPopupNames());
			}
			finally
			{
				Environment.SetEnvironmentVariable("BLOCKJAM_SERVER", null);
			}
		}
		Start.NoExceptions();
	}
}

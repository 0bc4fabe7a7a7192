// Stand-in for the game's servers: server time, the scores the Playtomic client saves, and the weekly
// ranking the tournament popup reads. A small HTTP server on 127.0.0.1 that keeps everything in memory.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;

public class GameServer : IDisposable
{
	class Row
	{
		public string playerid;
		public string playername;
		public long points;
	}

	static readonly string[] modes = { "classic", "bomb", "plus" };
	const int TOP = 25;

	readonly HttpListener listener = new HttpListener();
	readonly Dictionary<string, List<Row>> tables = new Dictionary<string, List<Row>>();
	public readonly string Address;
	/** the server's clock */
	public Func<DateTime> Now = () => DateTime.UtcNow;

	public GameServer(int port)
	{
		Address = "http://127.0.0.1:" + port + "/";
		listener.Prefixes.Add(Address);
		listener.Start();
		Task.Run(Serve);
	}

	async Task Serve()
	{
		while (listener.IsListening)
		{
			HttpListenerContext ctx;
			try { ctx = await listener.GetContextAsync(); }
			catch (Exception) { return; }
			string body;
			int status = 200;
			try { body = Answer(ctx.Request); }
			catch (Exception e) { body = "{\"success\":false,\"errormessage\":" + JsonSerializer.Serialize(e.Message) + "}"; status = 400; }
			if (body == null) { body = "not found"; status = 404; }
			byte[] bytes = Encoding.UTF8.GetBytes(body);
			ctx.Response.StatusCode = status;
			ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
			ctx.Response.Close();
		}
	}

	string Answer(HttpListenerRequest request)
	{
		switch (request.Url.AbsolutePath)
		{
			case "/api/time.php":
				return Now().ToString("yyyyMMddHHmmss");
			case "/leaderboards/save":
				using (var reader = new StreamReader(request.InputStream))
					Save(JsonDocument.Parse(reader.ReadToEnd()).RootElement);
				return "{\"success\":true}";
			case "/support/leaderboard/blockjam/weekly_rank.php":
				return WeeklyRank(request.QueryString["playerid"]);
			default:
				return null;
		}
	}

	void Save(JsonElement score)
	{
		string table = score.GetProperty("table").GetString();
		var row = new Row
		{
			playerid = score.GetProperty("playerid").GetString(),
			playername = score.GetProperty("playername").GetString(),
			points = score.GetProperty("points").GetInt64(),
		};
		lock (tables)
		{
			List<Row> rows;
			if (!tables.TryGetValue(table, out rows)) tables[table] = rows = new List<Row>();
			Row old = rows.Find(r => r.playerid == row.playerid);
			if (old != null && !score.GetProperty("allowduplicates").GetBoolean())
			{
				old.playername = row.playername;
				old.points = Math.Max(old.points, row.points);
			}
			else
			{
				rows.Add(row);
			}
		}
	}

	/** Monday of the date's week, as the game names its weekly tables */
	static DateTime BaseDateOfWeek(DateTime date)
	{
		int offset = (int)date.DayOfWeek - 1;
		if (offset == -1) offset = 6;
		return date.AddDays(-offset).Date;
	}

	string WeeklyRank(string playerid)
	{
		DateTime now = Now();
		DateTime thisWeek = BaseDateOfWeek(now);
		var answer = new Dictionary<string, object> { { "time", now.ToString("yyyyMMddHHmmss") } };
		foreach (string mode in modes)
		{
			answer["blockjam_weekly_" + mode + "_this"] = Ranking("blockjam_weekly_" + mode + "_" + thisWeek.ToString("yyMMdd"), playerid);
			answer["blockjam_weekly_" + mode + "_last"] = Ranking("blockjam_weekly_" + mode + "_" + thisWeek.AddDays(-7).ToString("yyMMdd"), playerid);
		}
		return JsonSerializer.Serialize(answer);
	}

	/** the table ranked by points, the asking player's own row appended last; null when nobody played */
	List<Dictionary<string, object>> Ranking(string table, string playerid)
	{
		List<Row> rows;
		lock (tables)
		{
			if (!tables.TryGetValue(table, out rows) || rows.Count == 0) return null;
			rows = rows.OrderByDescending(r => r.points).ToList();
		}
		Func<Row, int, Dictionary<string, object>> card = (r, i) => new Dictionary<string, object>
		{
			{ "playerid", r.playerid }, { "playername", r.playername }, { "points", r.points }, { "rank", i + 1 }
		};
		var list = rows.Take(TOP).Select(card).ToList();
		int mine = rows.FindIndex(r => r.playerid == playerid);
		if (mine >= 0) list.Add(card(rows[mine], mine));
		return list;
	}

	public void Dispose()
	{
		listener.Stop();
		listener.Close();
	}
}

// Stand-in for the Playtomic leaderboard SDK's client: Initialize keeps the API address, Leaderboards.Save
// sends the score there (through the BLOCKJAM_SERVER setting, as WWW does) and calls back with the answer.
using System;
using System.Collections;
using System.Text;
using System.Text.Json;
using UnityEngine;

namespace Playtomic
{
	public class Playtomic : MonoBehaviour
	{
		internal static string publicKey, apiUrl;
		static Playtomic runner;

		public static void Initialize(string publicKey, string privateKey, string apiUrl)
		{
			Playtomic.publicKey = publicKey;
			Playtomic.apiUrl = apiUrl;
		}

		internal static void Run(IEnumerator routine)
		{
			if (runner == null) runner = new GameObject("Playtomic").AddComponent<Playtomic>();
			runner.StartCoroutine(routine);
		}
	}

	public class PlayerScore
	{
		public string playername;
		public string playerid;
		public string table;
		public long points;
		public bool allowduplicates;
	}

	public class PResponse
	{
		public bool success;
		public string errormessage;
	}

	public static class Leaderboards
	{
		public static void Save(PlayerScore score, Action<PResponse> callback)
		{
			Playtomic.Run(coSave(score, callback));
		}

		static IEnumerator coSave(PlayerScore score, Action<PResponse> callback)
		{
			string body = JsonSerializer.Serialize(new
			{
				publickey = Playtomic.publicKey, score.table, score.playerid, score.playername, score.points, score.allowduplicates
			});
			var www = new WWW(Playtomic.apiUrl + "leaderboards/save", Encoding.UTF8.GetBytes(body));
			yield return www;
			var response = new PResponse { success = false, errormessage = www.error };
			if (www.error == null)
			{
				Hashtable answer = MiniJSON.jsonDecode(www.text) as Hashtable;
				response.success = answer != null && true.Equals(answer["success"]);
			}
			if (callback != null) callback(response);
		}
	}
}

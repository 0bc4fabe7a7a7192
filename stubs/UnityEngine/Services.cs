// Stand-in for the Unity engine (UnityEngine): time, input the host sets, PlayerPrefs kept in a file,
// Resources registered by the host, Application, SystemInfo, Debug and WWW over real HTTP.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text.Json;
using System.Threading.Tasks;

namespace UnityEngine
{
	public static class Time
	{
		public static float deltaTime = Engine.DeltaTime;
		public static float time;
		public static float realtimeSinceStartup { get { return time; } }
	}

	public enum KeyCode { None, Escape }

	/** Input as the host sets it for each frame. */
	public static class Input
	{
		static bool down, wasDown;
		static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
		public static Vector3 mousePosition;
		public static bool multiTouchEnabled;

		public static void SetMouse(bool pressed, Vector3 screenPosition) { down = pressed; mousePosition = screenPosition; }
		public static void PressKey(KeyCode key) { keysDown.Add(key); }

		public static bool GetMouseButton(int button) { return down; }
		public static bool GetMouseButtonDown(int button) { return down && !wasDown; }
		public static bool GetMouseButtonUp(int button) { return !down && wasDown; }
		public static bool GetKeyDown(KeyCode key) { return keysDown.Contains(key); }

		internal static void EndFrame() { wasDown = down; keysDown.Clear(); }
	}

	public static class Screen
	{
		public static float dpi = 320f;
	}

	/** A real store of ints, floats and strings, read from and written to the file BLOCKJAM_PREFS names. */
	public static class PlayerPrefs
	{
		static Dictionary<string, object> values = new Dictionary<string, object>();
		public static string FilePath = Environment.GetEnvironmentVariable("BLOCKJAM_PREFS") ?? "blockjam-prefs.json";

		public static void Load()
		{
			values = new Dictionary<string, object>();
			if (!File.Exists(FilePath)) return;
			foreach (var pair in JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(FilePath)))
			{
				string v = pair.Value.Substring(2);
				values[pair.Key] = pair.Value[0] == 'i' ? (object)int.Parse(v) : v;
			}
		}

		public static void Save()
		{
			var typed = new Dictionary<string, string>();
			foreach (var pair in values)
			{
				string kind = pair.Value is int ? "i:" : "s:";
				typed[pair.Key] = kind + Convert.ToString(pair.Value, System.Globalization.CultureInfo.InvariantCulture);
			}
			File.WriteAllText(FilePath, JsonSerializer.Serialize(typed));
		}

		public static bool HasKey(string key) { return values.ContainsKey(key); }
		public static void DeleteKey(string key) { values.Remove(key); }
		public static void DeleteAll() { values.Clear(); }
		public static void SetInt(string key, int value) { values[key] = value; }
		public static void SetString(string key, string value) { values[key] = value ?? ""; }
		public static int GetInt(string key, int defaultValue = 0) { object v; return values.TryGetValue(key, out v) && v is int ? (int)v : defaultValue; }
		public static string GetString(string key, string defaultValue = "") { object v; return values.TryGetValue(key, out v) && v is string ? (string)v : defaultValue; }
	}

	/** Assets by name: the engine reads them from asset folders, here the host registers them. */
	public static class Resources
	{
		static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();
		public static void Register(string name, Object asset) { assets[name] = asset; }
		public static Object Load(string name) { Object o; return assets.TryGetValue(name, out o) ? o : null; }
		internal static bool IsAsset(Object o) { return assets.ContainsValue(o); }
	}

	public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

	public static class Application
	{
		public static int targetFrameRate = -1;
		internal static bool quitRequested;
		public static bool isQuitting { get { return quitRequested; } }

		/** the game's server, when BLOCKJAM_SERVER names one; otherwise the device is offline */
		public static string ServerAddress { get { return Environment.GetEnvironmentVariable("BLOCKJAM_SERVER"); } }

		public static NetworkReachability internetReachability
		{
			get { return string.IsNullOrEmpty(ServerAddress) ? NetworkReachability.NotReachable : NetworkReachability.ReachableViaLocalAreaNetwork; }
		}

		/** as the engine quits: the scripts hear OnApplicationQuit and the prefs are written */
		public static void Quit()
		{
			if (quitRequested) return;
			quitRequested = true;
			Engine.SendToAll("OnApplicationQuit");
			PlayerPrefs.Save();
		}
	}

	public static class SystemInfo
	{
		public static string deviceUniqueIdentifier
		{
			get
			{
				var hash = System.Security.Cryptography.SHA1.HashData(System.Text.Encoding.UTF8.GetBytes(Environment.MachineName + "/" + Environment.UserName));
				return Convert.ToHexString(hash).ToLowerInvariant();
			}
		}
	}

	public static class Debug
	{
		public static void Log(object message) { Console.WriteLine(message); }
		public static void LogWarning(object message) { Console.WriteLine("Warning: " + message); }
		public static void LogError(object message) { Console.WriteLine("Error: " + message); }
		public static void LogException(Exception e)
		{
			Engine.Exceptions.Add(e);
			Console.WriteLine("Exception: " + e);
		}
	}

	/** A real HTTP request. BLOCKJAM_SERVER sends it to that address, keeping path and query; without it the request fails as offline. */
	public class WWW
	{
		static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(15) };
		readonly Task task;
		public string text { get; private set; }
		public string error { get; private set; }
		public bool isDone { get { return task.IsCompleted; } }

		public WWW(string url, byte[] postData = null)
		{
			task = Fetch(url, postData);
		}

		async Task Fetch(string url, byte[] postData)
		{
			string server = Application.ServerAddress;
			if (string.IsNullOrEmpty(server))
			{
				error = "Could not resolve host: " + new Uri(url).Host + " (no network)";
				return;
			}
			try
			{
				Uri uri = new Uri(url);
				string target = server.TrimEnd('/') + uri.PathAndQuery;
				HttpResponseMessage response = postData == null ? await client.GetAsync(target) : await client.PostAsync(target, new ByteArrayContent(postData));
				text = await response.Content.ReadAsStringAsync();
				if (!response.IsSuccessStatusCode) error = (int)response.StatusCode + " " + response.ReasonPhrase;
			}
			catch (Exception e)
			{
				error = e.Message;
			}
		}
	}
}

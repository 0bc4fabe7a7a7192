// Plain stand-ins for the outside services the game calls: store billing (answers unpaid), ads, Game Center /
// Google Play sign-in, analytics, the device (version, share sheet, mail, local notifications, dialogs) and the
// platform set-up that fills PriveLio.Context. They keep their state and log; none reaches a real service.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;

namespace PriveLio.Store
{
	/** store billing: nothing is ever paid here */
	public static class UncleBill
	{
		public static bool IsRich { get { return false; } }

		public static void AskForBuy(string priceId, bool consumable, Action<bool> callback)
		{
			Debug.Log("UncleBill: purchase of " + priceId + " not paid");
			if (callback != null) callback(false);
		}

		public static void RestoreAllPurchases(Action<string[]> callback)
		{
			Debug.Log("UncleBill: no purchases to restore");
			if (callback != null) callback(new string[0]);
		}

		public static void OpenStore(string appId = null, bool review = false)
		{
			Debug.Log("UncleBill: opens the store page of " + (appId ?? Context.BMPlatform.appID) + (review ? " to rate it" : ""));
		}
	}
}

namespace PriveLio
{
	/** ads: only their state; no banner is shown */
	public class AdManager
	{
		public void StartAdManager() { Debug.Log("AdManager: started"); }
		public void DestroyAdManager() { Debug.Log("AdManager: destroyed"); }
		public void ShowAd(string placement, bool interstitial) { Debug.Log("AdManager: ad " + placement); }
		public static int GetBannerHeightInPixel() { return 0; }
	}

	/** Game Center / Google Play sign-in: a local player signs in */
	public class SocialPlatformContext
	{
		public bool Authenticated { get; private set; }
		public readonly Dictionary<string, float> achievements = new Dictionary<string, float>();
		public readonly Dictionary<string, long> scores = new Dictionary<string, long>();

		public void Authenticate(Action<bool> callback)
		{
			Authenticated = true;
			if (callback != null) callback(true);
		}

		public void ReportProgress(string id, float progress) { achievements[id] = progress; }
		public void ReportScore(string id, long score) { scores[id] = score; }

		public void ShowAchievementsUI()
		{
			foreach (var a in achievements) Debug.Log(string.Format("Achievement {0}: {1}%", a.Key, a.Value));
		}

		public void ShowLeaderboardUI()
		{
			foreach (var s in scores) Debug.Log(string.Format("Leaderboard {0}: {1}", s.Key, s.Value));
		}
	}

	/** the device */
	public static class NativeInterface
	{
		public static string GetBundleVersion()
		{
			using (Stream s = Assembly.GetExecutingAssembly().GetManifestResourceStream("bundle_version.txt"))
				return new StreamReader(s).ReadToEnd().Trim();
		}

		public static void SendFeedback(string address, string subject = null) { Debug.Log("Mail to " + address + " " + subject); }
		public static void ShowShare(string title, string message, Texture2D image, Action<bool> callback = null) { Debug.Log("Share: " + title + " - " + message); }
		public static void ApplicationQuit() { Application.Quit(); }
	}

	/** local notifications */
	public static class Alarm
	{
		public static readonly List<string> registered = new List<string>();
		public static void Register(string title, string message, DateTime date, bool repeat) { registered.Add(string.Format("{0}: {1} at {2:yyyy/MM/dd HH:mm:ss}", title, message, date)); }
		public static void AllUnRegister() { registered.Clear(); }
	}

	public static class Platform
	{
		public static void Init()
		{
			Context.BMPlatform = new PlatformContext { appID = "com.privelio.blockjam", storeType = PlatformContext.StoreType.GoogleStore };
			Context.UncleBill = new UncleBillContext { storeType = Context.BMPlatform.storeType };
			Context.SocialPlatformBase = new SocialPlatformContext();
			Context.DWATT = new DWATTHelper();
			Context.BADManager = new AdManager();
			Context.Facebook = new FacebookContext();
			Context.Flurry = new FlurryHelper();
			Context.MAT = new MATHelper();
			Context.RemoteNotification = new RemoteNotification();
		}

		public static void SystemAlert(string title, string message, string ok, string cancel, Action<bool> callback) { Debug.Log("Alert: " + title + " " + message); }
	}

	public class FacebookContext { }
	public class FlurryHelper { }
	public class MATHelper { }
	public class RemoteNotification { }
}

/** analytics: each event is logged */
public class DWATTHelper
{
	public static void logEvent(string name, string key, string value) { Debug.Log(string.Format("DWATT {0} {1}={2}", name, key, value)); }
	public static void startStageEvent(string stage) { Debug.Log("DWATT stage start " + stage); }
	public static void endStageEvent(bool cleared, int score = 0) { Debug.Log("DWATT stage end " + cleared); }
}

using System;
using System.Collections.Generic;

namespace PriveLio
{
	/// <summary>
	/// Keeps achievement progress and best scores, and reports them to the social platform when signed in.
	/// </summary>
	public static class SocialInfoReporter
	{
		public static readonly Dictionary<string, float> achievements = new Dictionary<string, float>();
		public static readonly Dictionary<string, long> bestScores = new Dictionary<string, long>();

		static bool SignedIn
		{
			get { return Context.SocialPlatformBase != null && Context.SocialPlatformBase.Authenticated; }
		}

		public static void ReportProgress(float progress, string achievementID, Action<bool> callback = null)
		{
			float old;
			if (!achievements.TryGetValue(achievementID, out old) || old < progress)
				achievements[achievementID] = progress;

			if (SignedIn)
				Context.SocialPlatformBase.ReportProgress(achievementID, achievements[achievementID]);

			if (callback != null)
				callback(true);
		}

		public static void ReportScore(long score, string leaderboardID)
		{
			long old;
			if (!bestScores.TryGetValue(leaderboardID, out old) || old < score)
				bestScores[leaderboardID] = score;

			if (SignedIn)
				Context.SocialPlatformBase.ReportScore(leaderboardID, bestScores[leaderboardID]);
		}

		public static void SyncAchievements()
		{
			foreach (var a in achievements)
				Context.SocialPlatformBase.ReportProgress(a.Key, a.Value);
		}

		public static void SyncLeaderBoard()
		{
			foreach (var s in bestScores)
				Context.SocialPlatformBase.ReportScore(s.Key, s.Value);
		}
	}
}

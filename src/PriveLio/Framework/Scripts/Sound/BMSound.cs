using UnityEngine;

/// <summary>
/// The sound player; the sound itself is the device's.
/// </summary>
public class BMSound
{
	static BMSound instance;

	public static BMSound Instance
	{
		get
		{
			if (instance == null)
				instance = new BMSound();
			return instance;
		}
	}

	public void SetPitch(string soundName, float pitch, bool smooth)
	{
	}
}

public static class BMSoundHelper
{
	const string ENABLE_BGM_KEY = "ENABLE_BGM";
	const string ENABLE_SFX_KEY = "ENABLE_SFX";

	/** the background music playing now, or null */
	public static string CurrentBGM { get; private set; }

	public static bool EnableBGM
	{
		get { return PlayerPrefs.GetInt(ENABLE_BGM_KEY, 1) == 1; }
		set
		{
			PlayerPrefs.SetInt(ENABLE_BGM_KEY, value ? 1 : 0);
			PlayerPrefs.Save();
			if (!value)
				StopBGM();
		}
	}

	public static bool EnableSFX
	{
		get { return PlayerPrefs.GetInt(ENABLE_SFX_KEY, 1) == 1; }
		set
		{
			PlayerPrefs.SetInt(ENABLE_SFX_KEY, value ? 1 : 0);
			PlayerPrefs.Save();
		}
	}

	public static void Play(string soundName, bool loop = false, float volume = 1f)
	{
	}

	public static void PlayBGM(string soundName, float fadeInSec = 0f, bool loop = true, bool restart = false)
	{
		if (EnableBGM)
			CurrentBGM = soundName;
	}

	public static void StopBGM(float fadeOutSec = 0f, bool smooth = false, float delaySec = 0f)
	{
		CurrentBGM = null;
	}

	public static bool IsPlaying(string soundName)
	{
		return CurrentBGM == soundName;
	}
}

public static class BMThemeHelper
{
	/** "White" or "Black" */
	public static string ThemeName = "White";
}

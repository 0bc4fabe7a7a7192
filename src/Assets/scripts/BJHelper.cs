using System;
using UnityEngine;
using PriveLio;

public static class BJHelper
{
	public static BJConst.GAME_MODE CurrentMode
	{
		get { return (BJConst.GAME_MODE)PlayerPrefs.GetInt(BJConst.GAMEMODE_KEY, 0); }
	}

	public static Color GetCurrentModeColor(int blockType)
	{
		Color[] colors = CurrentMode == BJConst.GAME_MODE.PLUS ? BJConst.COLOR_PLUSMODE : BJConst.COLOR;
		return colors[blockType];
	}

	/** a requested gift prepares until its date; without one, a gift can be requested while under 3 yumyum are held */
	public static BJConst.FREEGIFT_STATE GetCurrentPresentState()
	{
		if (BMRegenTimer.HasKey(BJConst.PRESENT_TRAGET_DATE_KEY))
		{
			return GetCurrentPresentRemainTime().TotalSeconds > 0 ? BJConst.FREEGIFT_STATE.PREPARING : BJConst.FREEGIFT_STATE.CAN_RECIEVE;
		}

		return Wallet.GetItemCount("yumyum") >= 3 ? BJConst.FREEGIFT_STATE.RECEIVED_CANNOT_REQUEST : BJConst.FREEGIFT_STATE.CAN_REQUEST;
	}

	public static TimeSpan GetCurrentPresentRemainTime()
	{
		return TimeSpan.FromSeconds(BMRegenTimer.GetRemainSeconds(BJConst.PRESENT_TRAGET_DATE_KEY));
	}
}

using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using UnityEngine;

namespace Data
{
	public class Root
	{
		public InstantSave instantSaveData = new InstantSave();
		public GameData gameData = GameData.Load();
	}

	/// <summary>
	/// The game state saved on every move. A new one means "no saved game".
	/// </summary>
	public class InstantSave
	{
		public bool enableSound = true;
		public int saveCurrentScore = -1;
		public int[] saveBoardSize;
		public int[][] saveBoardState;
		public int[][] saveBlockManagerState;
		public bool isBlackTheme;
		public int saveDrawedBlockCount = -1;
		public int savePlayedSec = -1;
		public bool unlockBombMode;
		public int saveLastSeed;
		public int savefirstSeed;
		public bool unlockPlusMode;
		public int saveCurrentGainedGem;
		public int placedBlockCount;
		public int useableYumyumCount = BJConst.MAX_YUMYUM_COUNT_PER_PLAY;
		public int useableUndoCount = BJConst.MAX_UNDO_COUNT_PER_PLAY;

		public void SaveTo(BinaryWriter w)
		{
			w.Write(enableSound);
			w.Write(saveCurrentScore);
			WriteArray(w, saveBoardSize);
			WriteTable(w, saveBoardState);
			WriteTable(w, saveBlockManagerState);
			w.Write(isBlackTheme);
			w.Write(saveDrawedBlockCount);
			w.Write(savePlayedSec);
			w.Write(unlockBombMode);
			w.Write(saveLastSeed);
			w.Write(savefirstSeed);
			w.Write(unlockPlusMode);
			w.Write(saveCurrentGainedGem);
			w.Write(placedBlockCount);
			w.Write(useableYumyumCount);
			w.Write(useableUndoCount);
		}

		/** false for short or older data, after loading what it has */
		public bool LoadFrom(BinaryReader r)
		{
			try
			{
				enableSound = r.ReadBoolean();
				saveCurrentScore = r.ReadInt32();
				saveBoardSize = ReadArray(r);
				saveBoardState = ReadTable(r);
				saveBlockManagerState = ReadTable(r);
				isBlackTheme = r.ReadBoolean();
				saveDrawedBlockCount = r.ReadInt32();
				savePlayedSec = r.ReadInt32();
				unlockBombMode = r.ReadBoolean();
				saveLastSeed = r.ReadInt32();
				savefirstSeed = r.ReadInt32();
				unlockPlusMode = r.ReadBoolean();
				saveCurrentGainedGem = r.ReadInt32();
				placedBlockCount = r.ReadInt32();
				useableYumyumCount = r.ReadInt32();
				useableUndoCount = r.ReadInt32();
				return true;
			}
			catch (EndOfStreamException)
			{
				return false;
			}
		}

		static void WriteArray(BinaryWriter w, int[] a)
		{
			w.Write(a == null ? -1 : a.Length);
			if (a != null)
				foreach (int v in a) w.Write(v);
		}

		static int[] ReadArray(BinaryReader r)
		{
			int length = r.ReadInt32();
			if (length < 0)
				return null;

			var a = new int[length];
			for (int i = 0; i < length; i++) a[i] = r.ReadInt32();
			return a;
		}

		static void WriteTable(BinaryWriter w, int[][] t)
		{
			w.Write(t == null ? -1 : t.Length);
			if (t != null)
				foreach (int[] row in t) WriteArray(w, row);
		}

		static int[][] ReadTable(BinaryReader r)
		{
			int length = r.ReadInt32();
			if (length < 0)
				return null;

			var t = new int[length][];
			for (int i = 0; i < length; i++) t[i] = ReadArray(r);
			return t;
		}
	}

	/// <summary>
	/// The record of the older versions, before the instant save.
	/// </summary>
	public class SaveData
	{
		public bool enableSound = true;
		public int saveCurrentScore;
		public int[] saveBoardSize;
		public int[][] saveBoardState;
		public int[][] saveBlockManagerState;
		public bool isBlackTheme;
		public int saveDrawedBlockCount;
		public int savePlayedSec;
		public bool unlockBombMode;
		public int saveLastSeed;
		public int savefirstSeed;
	}

	public class GameData
	{
		public const string SAVE_KEY = "gameData";

		public SaveData record = new SaveData();

		public static GameData Load()
		{
			var data = new GameData();
			string json = PlayerPrefs.GetString(SAVE_KEY);
			if (!string.IsNullOrEmpty(json))
				data.record = JsonSerializer.Deserialize<SaveData>(json, new JsonSerializerOptions { IncludeFields = true });
			return data;
		}
	}
}

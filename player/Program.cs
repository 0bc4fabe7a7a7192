using System;
using System.Globalization;
using UnityEngine;

/// <summary>
/// Runs the game from the terminal: a line per action, and the screen printed after each.
/// </summary>
public static class Program
{
	const string HELP = "tap COL ROW | drag COL ROW COL ROW | place N X Y (tray block N onto board tile X,Y) | press METHOD [N] | back | type TEXT | wait SECONDS | quit";

	public static void Main(string[] args)
	{
		PlayerPrefs.Load();
		Game.Start();
		Game.Wait(3f);
		Console.WriteLine(HELP);
		Console.WriteLine(Game.Screen());
		string line;
		while (!Application.isQuitting && (line = Console.ReadLine()) != null)
		{
			string[] w = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
			if (w.Length == 0) continue;
			try
			{
				if (!Run(w)) Console.WriteLine(HELP);
			}
			catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException || e is ArgumentException)
			{
				Console.WriteLine(HELP);
			}
			if (!Application.isQuitting) Console.WriteLine(Game.Screen());
		}
		Application.Quit();
	}

	static float F(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }

	static bool Run(string[] w)
	{
		switch (w[0])
		{
			case "tap": Game.Tap(Game.ScreenOf(F(w[1]), F(w[2]))); Game.Wait(0.5f); return true;
			case "drag": Game.Drag(Game.ScreenOf(F(w[1]), F(w[2])), Game.ScreenOf(F(w[3]), F(w[4]))); return true;
			case "place":
				BlockJam game = Game.TopGame();
				if (game == null) return false;
				Game.Place(game, int.Parse(w[1]), int.Parse(w[2]), int.Parse(w[3]));
				return true;
			case "press":
				if (!Game.Press(w[1], w.Length > 2 ? int.Parse(w[2]) : 1)) Console.WriteLine("no button " + w[1] + " on the screen");
				Game.Wait(0.5f);
				return true;
			case "back": Game.Back(); Game.Wait(0.5f); return true;
			case "type": Game.Type(string.Join(" ", w, 1, w.Length - 1)); return true;
			case "wait": Game.Wait(F(w[1])); return true;
			case "quit": Application.Quit(); return true;
			default: return false;
		}
	}
}

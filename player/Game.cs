using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;

/// <summary>
/// The start, as Unity starts the game: the prefabs registered, Director created, frames stepped; and the
/// player's input (drag, tap, press a button, back key, typing, waiting) and the screen printed as text.
/// Screen cells: 36 columns by 32 rows, row 0 at the top; one board tile is two columns by one row.
/// </summary>
public static class Game
{
	public const int COLUMNS = 36, ROWS = 32, CELL_W = 20, CELL_H = 40;
	static bool registered;

	static readonly Dictionary<string, char> glyphs = new Dictionary<string, char>
	{
		{ "tile", '.' }, { "block", '#' }, { "shadow", '+' }, { "piece", 'o' }, { "bomb", 'B' }, { "Yumyum", 'Y' }, { "yumyum", 'Y' },
		{ "bg", '|' }, { "switch", 'M' },
	};

	/** starts the game as a new process would: the saved prefs read, then Director */
	public static void Start()
	{
		Engine.Reset();
		if (!registered)
		{
			Prefabs.RegisterAll();
			registered = true;
		}
		DataContainer<Data.Root>.Data = new Data.Root();
		tk2dUIManager.Instance.ToString();
		new GameObject("Director").AddComponent<Director>();
		Engine.Step();
	}

	public static void Wait(float seconds) { Engine.Step(seconds); }

	public static Vector3 ScreenOf(float col, float row) { return new Vector3(col * CELL_W + CELL_W / 2f, PixelY(row), 0); }
	static float PixelY(float row) { return 1280 - (row * CELL_H + CELL_H / 2f); }

	public static void Tap(Vector3 screen)
	{
		Input.SetMouse(true, screen);
		Engine.Step();
		Input.SetMouse(false, screen);
		Engine.Step();
	}

	/** a finger pressed at from, moved to to over a few frames, held and lifted */
	public static void Drag(Vector3 from, Vector3 to)
	{
		Input.SetMouse(true, from);
		Engine.Step();
		for (int i = 1; i <= 12; i++)
		{
			Input.SetMouse(true, Vector3.Lerp(from, to, i / 12f));
			Engine.Step();
		}
		for (int i = 0; i < 10; i++) Engine.Step();
		Input.SetMouse(false, to);
		Engine.Step();
		Wait(1f);
	}

	/** presses the nth visible button, switch or toggle that sends this method, at its place on the screen */
	public static bool Press(string method, int nth = 1)
	{
		foreach (tk2dUIItem item in Buttons())
		{
			if (Method(item) != method || --nth > 0) continue;
			Camera cam = Scene.FindCameraForObject(item.gameObject);
			Tap(cam.WorldToScreenPoint(item.GetComponent<BoxCollider>().bounds.center));
			return true;
		}
		return false;
	}

	public static void Back()
	{
		Input.PressKey(KeyCode.Escape);
		Engine.Step();
	}

	public static void Type(string text)
	{
		if (TouchScreenKeyboard.current != null) TouchScreenKeyboard.current.text = text;
		Engine.Step();
	}

	/** the pointer path that drops tray block n (1-3) with its lower-left cell on board tile (x, y) */
	public static void Place(BlockJam game, int n, int x, int y)
	{
		Block block = game.blockManager.Blocks[n - 1];
		Camera cam = game.cam;
		Vector3 from = cam.WorldToScreenPoint(block.Tiles[0].transform.position);
		float offsetX = (block.Matrix.GetLength(1) - 1) * Prefabs.TILE * 0.5f;
		BoardTile target = game.board.Tiles[y * game.board.Width + x];
		Vector3 to = cam.WorldToScreenPoint(target.transform.position + new Vector3(offsetX, -1.9f, 0));
		Drag(from, to);
	}

	public static T Find<T>() where T : Component { return UnityEngine.Object.FindObjectOfType<T>(); }

	/** the game of the topmost layer on the screen that holds one */
	public static BlockJam TopGame() { return Layers().Reverse().Select(c => c.transform.parent.GetComponentInChildren<BlockJam>()).FirstOrDefault(g => g != null); }

	static string Method(tk2dUIItem item)
	{
		IOSSwitch s = item.GetComponent<IOSSwitch>();
		tk2dUIToggleButton t = item.GetComponent<tk2dUIToggleButton>();
		return s != null ? s.method : t != null ? t.method : item.clickMethod ?? item.downMethod;
	}

	/** the cameras of the layers on the screen, back to front: the scene and overlay, or the popups from the topmost one */
	static IEnumerable<Camera> Layers()
	{
		var cams = Engine.FindObjectsOfType<Camera>().OrderBy(c => c.depth).ToList();
		int top = cams.FindLastIndex(c => c.transform.parent.name.EndsWith("Popup"));
		return top < 0 ? cams : cams.Skip(top);
	}

	static IEnumerable<tk2dUIItem> Buttons()
	{
		return Layers().Reverse().SelectMany(c => c.transform.parent.GetComponentsInChildren<tk2dUIItem>())
			.Where(i => Method(i) != null && i.GetComponent<BoxCollider>().enabled && OnScreen(CellOf(i)));
	}

	static int[] Cell(Camera cam, Vector3 world)
	{
		Vector3 s = cam.WorldToScreenPoint(world);
		return new[] { (int)Math.Floor(s.x / CELL_W), (int)Math.Floor((1280 - s.y) / CELL_H) };
	}

	/** the screen as text: scene and popups, a map of the sprites, the labels and the buttons */
	public static string Screen()
	{
		var sb = new StringBuilder();
		sb.AppendLine("== " + Scene.CurrentSceneName() + string.Concat(Scene.OpenPopupNames().Select(p => " > " + p)));
		var map = new char[ROWS, COLUMNS];
		for (int r = 0; r < ROWS; r++) for (int c = 0; c < COLUMNS; c++) map[r, c] = ' ';
		var labels = new List<string>();
		foreach (Camera cam in Layers())
		{
			Transform layer = cam.transform.parent;
			foreach (Renderer rd in layer.GetComponentsInChildren<Renderer>().OrderByDescending(x => x.transform.position.z))
			{
				char g;
				if (!glyphs.TryGetValue(rd.name, out g)) continue;
				Bounds b = rd.bounds;
				int[] lo = Cell(cam, new Vector3(b.min.x + 0.05f, b.max.y - 0.05f)), hi = Cell(cam, new Vector3(b.max.x - 0.05f, b.min.y + 0.05f));
				for (int r = Math.Max(0, lo[1]); r <= Math.Min(ROWS - 1, hi[1]); r++)
					for (int c = Math.Max(0, lo[0]); c <= Math.Min(COLUMNS - 1, hi[0]); c++) map[r, c] = g;
			}
			foreach (TextMesh t in layer.GetComponentsInChildren<TextMesh>()) AddLabel(labels, cam, t.transform, t.text);
			foreach (tk2dTextMesh t in layer.GetComponentsInChildren<tk2dTextMesh>()) AddLabel(labels, cam, t.transform, t.text);
		}
		sb.AppendLine("   " + string.Concat(Enumerable.Range(0, COLUMNS).Select(c => (c / 10).ToString())));
		sb.AppendLine("   " + string.Concat(Enumerable.Range(0, COLUMNS).Select(c => (c % 10).ToString())));
		for (int r = 0; r < ROWS; r++)
		{
			sb.Append(r.ToString().PadLeft(2)).Append(' ');
			for (int c = 0; c < COLUMNS; c++) sb.Append(map[r, c]);
			sb.AppendLine();
		}
		sb.AppendLine("labels: " + string.Join("  ", labels));
		sb.AppendLine("buttons: " + string.Join("  ", Buttons().Select(i => ButtonText(i))));
		return sb.ToString();
	}

	static void AddLabel(List<string> labels, Camera cam, Transform t, string text)
	{
		if (string.IsNullOrEmpty(text)) return;
		int[] at = Cell(cam, t.position);
		if (OnScreen(at))
			labels.Add(string.Format("\"{0}\"@{1},{2}", text.Replace("\n", " "), at[0], at[1]));
	}

	static bool OnScreen(int[] at) { return at[0] >= 0 && at[0] < COLUMNS && at[1] >= 0 && at[1] < ROWS; }

	static int[] CellOf(tk2dUIItem item) { return Cell(Scene.FindCameraForObject(item.gameObject), item.GetComponent<BoxCollider>().bounds.center); }

	static string ButtonText(tk2dUIItem item)
	{
		int[] at = CellOf(item);
		IOSSwitch s = item.GetComponent<IOSSwitch>();
		tk2dUIToggleButton t = item.GetComponent<tk2dUIToggleButton>();
		string state = s != null ? (s.IsOn ? ":on" : ":off") : t != null ? (t.IsOn ? ":on" : ":off") : "";
		return string.Format("[{0}{1}]@{2},{3}", Method(item), state, at[0], at[1]);
	}
}

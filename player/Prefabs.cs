using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

/// <summary>
/// Builds, once and inactive, every prefab the game loads by name, as the editor made them, and registers it
/// in Resources. Inspector fields the code only needs filled are filled by reflection (AutoFill).
/// </summary>
public static partial class Prefabs
{
	public const float TILE = 1.15f;
	public const float BOARD_Y = 1.725f;
	public const float TRAY_Y = -6f;
	public const float SIDE_MENU_WIDTH = 12f;
	public const float SCREEN_LEFT = -10.35f;

	/** array lengths of the inspector fields AutoFill creates; 1 where not named */
	static readonly Dictionary<string, int> lengths = new Dictionary<string, int>
	{
		{ "endGameNoticeIcons", 2 }, { "ballons", 3 }, { "sleepLetters", 3 }, { "sweats", 3 }, { "warnings", 2 },
		{ "typeElements", 6 }, { "modes", 2 }, { "items", 2 }, { "face", 2 }, { "views", 4 }, { "timeLeftLabels", 4 },
		{ "rankingScrollArea", 3 }, { "myScoreCards", 3 }, { "podiums", 3 }, { "emptyRankingNotice", 3 }, { "emptyMyScoreUI", 3 },
		{ "classicWinners", 3 }, { "bombWinners", 3 }, { "plusWinners", 3 }, { "winnerTabs", 3 }, { "rankingTabs", 3 }, { "winnerMyRanking", 3 },
	};

	static readonly string[] clips =
	{
		"Idle", "OpenMouth", "CloseMouth", "Eating", "Geh", "Sleep", "Wink", "Eating_looping", "Split_Geh", "OTL", "Connection", "SideMenuShow", "SideMenuHide"
	};

	static readonly Dictionary<GameObject, int> buttonSlots = new Dictionary<GameObject, int>();

	public static void RegisterAll()
	{
		Register(Pooled<Block>("block"));
		Register(BlockTilePrefab());
		Register(BoardTilePrefab());
		Register(Pooled<ScoreFeedback>("scoreFeedback"));
		Register(Pooled<GemFeedback>("gemFeedback"));
		Register(Pooled<UserRankingCard>("UserRankingCard"));
		Register(MainScene());
		Register(PlayScene());
		Register(SideMenuOverlay());
		foreach (MethodInfo m in typeof(Prefabs).GetMethods(BindingFlags.NonPublic | BindingFlags.Static))
		{
			if (m.Name.EndsWith("Popup") && m.GetParameters().Length == 0)
				Register((GameObject)m.Invoke(null, null));
		}
	}

	static void Register(GameObject prefab)
	{
		foreach (MonoBehaviour mb in prefab.GetComponentsInChildren<MonoBehaviour>(true))
		{
			if (mb.GetType().Assembly == typeof(BlockJam).Assembly) AutoFill(mb);
		}
		Resources.Register(prefab.name, prefab);
	}

	#region Building blocks
	static GameObject Root(string name)
	{
		var go = new GameObject(name);
		go.SetActive(false);
		Child(go, "camera", 0, 0, -10).AddComponent<Camera>();
		buttonSlots[go] = 0;
		return go;
	}

	static GameObject RootOf(GameObject go)
	{
		Transform t = go.transform;
		while (t.parent != null) t = t.parent;
		return t.gameObject;
	}

	public static GameObject Child(GameObject parent, string name, float x = 0, float y = 0, float z = 0, bool active = true)
	{
		var go = new GameObject(name);
		go.SetActive(active);
		go.transform.SetParent(parent.transform, false);
		go.transform.localPosition = new Vector3(x, y, z);
		return go;
	}

	/** a sprite; the ones with a size draw on the screen map */
	static T Sprite<T>(GameObject parent, string name, float x = 0, float y = 0, float z = 0, float w = 0, float h = 0, bool active = true) where T : tk2dBaseSprite
	{
		GameObject go = Child(parent, name, x, y, z, active);
		T sprite = go.AddComponent<T>();
		sprite.spriteName = name;
		if (w > 0) go.AddComponent<Renderer>().size = new Vector3(w, h, 0);
		return sprite;
	}

	static TextMesh Label(GameObject parent, string name, float x, float y, string text = "")
	{
		TextMesh label = Child(parent, name, x, y, -0.5f).AddComponent<TextMesh>();
		label.text = text;
		return label;
	}

	static BoxCollider Touchable(GameObject go, float w, float h)
	{
		BoxCollider box = go.AddComponent<BoxCollider>();
		box.size = new Vector3(w, h, 1);
		return box;
	}

	/** a button that sends its handler the click method; laid out in the layer's next free slot unless placed */
	static GameObject Button(GameObject parent, string method, GameObject target = null, float? x = null, float? y = null, float w = 5.5f, float h = 1.3f)
	{
		GameObject root = RootOf(parent);
		int slot = buttonSlots[root]++;
		Vector3 at = parent.transform.InverseTransformPoint(new Vector3(-6.5f + slot % 3 * 6.5f, -8.5f - slot / 3 * 1.6f, 0));
		GameObject go = Child(parent, method, x ?? at.x, y ?? at.y, -1f);
		Touchable(go, w, h);
		tk2dUIItem item = go.AddComponent<tk2dUIItem>();
		item.target = target ?? root;
		item.clickMethod = method;
		return go;
	}

	static T Toggle<T>(GameObject parent, string method, GameObject target) where T : Component
	{
		GameObject go = Button(parent, method);
		tk2dUIItem item = go.GetComponent<tk2dUIItem>();
		T toggle = go.AddComponent<T>();
		Set(toggle, "target", target);
		Set(toggle, "method", method);
		item.target = go;
		item.clickMethod = toggle is IOSSwitch ? "OnClick" : "OnToggleClick";
		return toggle;
	}

	/** a full-screen touch catcher behind a popup's content */
	static GameObject Curtain(GameObject root)
	{
		GameObject curtain = Child(root, "curtain", 0, 0, 10);
		Touchable(curtain, 100, 100);
		curtain.AddComponent<tk2dUIItem>();
		return curtain;
	}

	public static void Set(object target, string field, object value)
	{
		for (Type t = target.GetType(); t != null; t = t.BaseType)
		{
			FieldInfo f = t.GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
			if (f != null) { f.SetValue(target, value); return; }
		}
		throw new ArgumentException(target.GetType().Name + " has no field " + field);
	}

	/** fills every empty inspector field with a new child of the right kind, as an editor would have linked it */
	static T AutoFill<T>(T c) where T : Component
	{
		for (Type t = c.GetType(); t != typeof(MonoBehaviour) && t != null; t = t.BaseType)
		{
			foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
			{
				if (!(f.IsPublic || f.IsDefined(typeof(SerializeField), false)) || f.GetValue(c) != null) continue;
				if (f.FieldType.IsArray)
				{
					Type e = f.FieldType.GetElementType();
					GameObject holder = Child(c.gameObject, f.Name);
					int n;
					if (!lengths.TryGetValue(f.Name, out n)) n = 1;
					Array a = Array.CreateInstance(e, n);
					for (int i = 0; i < n; i++) a.SetValue(Make(e, holder, f.Name + i), i);
					f.SetValue(c, a);
				}
				else
				{
					f.SetValue(c, Make(f.FieldType, c.gameObject, f.Name));
				}
			}
		}
		return c;
	}

	static object Make(Type type, GameObject parent, string name)
	{
		if (type == typeof(Camera)) return Scene.FindCameraForObject(parent);
		if (type == typeof(GameObject)) return Child(parent, name);
		if (type == typeof(Transform)) return Child(parent, name).transform;
		if (!typeof(Component).IsAssignableFrom(type)) return null;

		Component made = Child(parent, name).AddComponent(type);
		if (made is tk2dSpriteAnimator)
			((tk2dSpriteAnimator)made).library = Array.ConvertAll(clips, n => new tk2dSpriteAnimationClip { name = n, frames = new tk2dSpriteAnimationFrame[12], fps = 24 });
		else if (made is MonoBehaviour && type.Assembly == typeof(BlockJam).Assembly)
			AutoFill(made);
		return made;
	}

	static T Handler<T>(GameObject root, params object[] fields) where T : MonoBehaviour
	{
		T h = root.AddComponent<T>();
		for (int i = 0; i < fields.Length; i += 2) Set(h, (string)fields[i], fields[i + 1]);
		return h;
	}

	static T Popup<T>(GameObject root, params object[] fields) where T : MonoBehaviour
	{
		var all = new List<object>(fields) { "cam", Scene.FindCameraForObject(root), "curtain", Curtain(root) };
		return Handler<T>(root, all.ToArray());
	}
	#endregion

	#region Pooled
	static GameObject Pooled<T>(string name) where T : BMRecycler
	{
		var go = new GameObject(name);
		go.SetActive(false);
		AutoFill(go.AddComponent<T>());
		return go;
	}

	/** an inactive prefab touched where its tile is drawn */
	static GameObject TilePrefab(string name)
	{
		var go = new GameObject(name);
		go.SetActive(false);
		Touchable(go, TILE, TILE);
		go.AddComponent<tk2dUIItem>();
		return go;
	}

	static GameObject BlockTilePrefab()
	{
		GameObject go = TilePrefab("blockTile");
		BlockTile tile = go.AddComponent<BlockTile>();
		tile.bg = Sprite<tk2dSlicedSprite>(go, "piece", 0, 0, 0, TILE * 0.95f, TILE * 0.95f);
		tile.dropShadow = Sprite<tk2dSlicedSprite>(go, "dropShadow", 0, -0.1f, 0.1f, 0, 0, false);
		tile.hintGlow = Sprite<tk2dSlicedSprite>(go, "hintGlow", 0, 0, -0.1f, 0, 0, false);
		return go;
	}

	static GameObject BoardTilePrefab()
	{
		GameObject go = TilePrefab("boardTile");
		BoardTile tile = go.AddComponent<BoardTile>();
		GameObject types = Child(go, "typeElements");
		tile.typeElements = new GameObject[6];
		for (int i = 0; i < 6; i++) tile.typeElements[i] = Child(types, ((BJConst.BOARD_TYPE)i).ToString());
		Sprite<tk2dSprite>(tile.typeElements[(int)BJConst.BOARD_TYPE.BASIC], "tile", 0, 0, 0.2f, TILE, TILE);
		Sprite<tk2dSprite>(tile.typeElements[(int)BJConst.BOARD_TYPE.JELLY], "tile", 0, 0, 0.2f, TILE, TILE);
		tile.block = Sprite<tk2dSlicedSprite>(go, "block", 0, 0, 0, TILE, TILE, false);
		tile.shadow = Sprite<tk2dSlicedSprite>(go, "shadow", 0, 0, -0.05f, TILE, TILE, false);
		GameObject bomb = Child(go, "bomb", 0, 0, -0.1f, false);
		bomb.AddComponent<Renderer>().size = new Vector3(TILE, TILE, 0);
		tile.bomb = AutoFill(bomb.AddComponent<Bomb>());
		tile.disappearParticle = Child(go, "disappearParticle", 0, 0, 0, false);
		tile.removeBlockParticle = Child(go, "removeBlockParticle", 0, 0, 0, false);
		return go;
	}
	#endregion

	#region Scenes and overlay
	static GameObject MainScene()
	{
		GameObject root = Root("MainScene");
		Label(root, "title", 0, 12, "BLOCK JAM");
		GameObject yumyum = Child(root, "yumyum", 0, 6);
		yumyum.AddComponent<Renderer>().size = new Vector3(3, 2.3f, 0);
		GameObject bombLock = Child(root, "bombModeLock");
		Label(bombLock, "text", 0, -5, "Bomb: locked");
		GameObject plusLock = Child(root, "plusModeLock");
		Label(plusLock, "text", 0, -6.5f, "Plus: locked");
		MainSceneHandler h = Handler<MainSceneHandler>(root, "cam", Scene.FindCameraForObject(root), "curtain", Child(root, "curtain"),
			"bombModeLock", bombLock, "plusModeLock", plusLock);
		h.playButton = Button(root, "OnClickPlayClassic").transform;
		Button(root, "OnClickPlayBombMode");
		Button(root, "OnClickPlayPlusMode");
		return AutoFill(h).gameObject;
	}

	static GameObject PlayScene()
	{
		GameObject root = Root("PlayScene");
		GameObject form = Child(root, "form");
		TextMesh score = Label(form, "currentScoreLabel", 0, 16.1f, "0");
		CountAnimation count = score.gameObject.AddComponent<CountAnimation>();
		count.text = score;
		GameObject best = Child(form, "bestScoreUI", 0, 14.9f);
		TextMesh highscore = Label(best, "highscoreLabel", 0, 0);

		GameObject undoHolder = Child(form, "undo", 7.5f, -12.5f);
		var undo = new BJUndo[2];
		string[] undoClicks = { "OnClickCanNotUndo", "OnClickCanUndo" };
		for (int i = 0; i < 2; i++)
		{
			GameObject b = Button(undoHolder, undoClicks[i], root, 0, 0, 2.3f, 2.3f);
			Sprite<tk2dSprite>(b, "img");
			undo[i] = b.AddComponent<BJUndo>();
			undo[i].itemCountLabel = Label(b, "itemCountLabel", 0.9f, 0.9f);
			undo[i].ballonBg = Sprite<tk2dSprite>(b, "ballonBg");
		}

		BlockJam blockJam = BuildBlockJam(form, root, undo, false);
		Handler<PlaySceneHandler>(root, "cam", Scene.FindCameraForObject(root), "curtain", Child(root, "curtain"), "blockJam", blockJam,
			"currentScoreLabel", score, "highscoreLabel", highscore, "bestScoreUI", best, "tutorialYumyum", blockJam.tutorialYumyum.gameObject,
			"form", form.transform, "undoButtons", undo);
		return root;
	}

	/** the game: board, tray, Yumyum with its face, the end notice and the Yumyum tutorial */
	public static BlockJam BuildBlockJam(GameObject parent, GameObject layer, BJUndo[] undo, bool tutorial)
	{
		GameObject go = Child(parent, "BlockJam");
		Camera cam = Scene.FindCameraForObject(layer);
		Board board = Child(go, "Board", 0, BOARD_Y).AddComponent<Board>();
		board.boardContainer = Child(board.gameObject, "container").transform;
		BlockManager manager = Child(go, "BlockManager", 0, TRAY_Y, -2).AddComponent<BlockManager>();
		manager.cam = cam;
		manager.container = Child(manager.gameObject, "container").transform;

		GameObject yum = Child(go, "Yumyum", -7.5f, -12.5f, -1);
		Touchable(yum, 2, 2);
		yum.AddComponent<Renderer>().size = new Vector3(2.3f, 1.15f, 0);
		tk2dUIItem yumItem = yum.AddComponent<tk2dUIItem>();
		if (!tutorial) { yumItem.target = layer; yumItem.clickMethod = "OnClickYumyum"; }
		Yumyum yumyum = AutoFill(yum.AddComponent<Yumyum>());
		yumyum.itemCountLabel.transform.localPosition = new Vector3(0, 1.6f, -0.1f);

		GameObject notice = Child(go, "endGameNotice", 0, 6, -5, false);
		GameObject body = Child(notice, "Body");
		GameObject tutorialGo = Child(go, "TutorialYumyum", 0, 0, -4, false);
		TutorialYumyum tutorialYumyum = tutorialGo.AddComponent<TutorialYumyum>();
		tutorialYumyum.yumyum = yumyum;
		tutorialYumyum.blockManagerContainer = manager.container;
		tutorialYumyum.steps = new GameObject[4];
		string[] stepTexts = { "Stuck? Yum Yum eats a block!", "Here is a Yum Yum for you.", "Drag a block to Yum Yum.", "Yummy! Take 3 more." };
		for (int i = 0; i < 4; i++)
		{
			tutorialYumyum.steps[i] = Child(tutorialGo, "step" + i);
			Label(tutorialYumyum.steps[i], "text", 0, -3, stepTexts[i]);
		}
		GameObject blocker = Child(tutorialGo, "blockBlocker", 0, 0, 0);
		Touchable(blocker, 100, 100);
		blocker.AddComponent<tk2dUIItem>();
		tutorialYumyum.blockBlocker = blocker;
		tutorialYumyum.switchStepButton = Button(tutorialGo, "OnClickSwitchStep", tutorialGo, 0, -9.5f);
		AutoFill(tutorialYumyum);

		BlockJam blockJam = go.AddComponent<BlockJam>();
		blockJam.cam = cam;
		blockJam.board = board;
		blockJam.blockManager = manager;
		blockJam.endGameNotice = notice;
		blockJam.endGameNoticeLabel = Label(body, "endGameNoticeLabel", 0, 0);
		blockJam.yumyum = yumyum;
		blockJam.face = AutoFill(Child(yum, "face").AddComponent<TMFace>());
		blockJam.tutorialYumyum = tutorialYumyum;
		blockJam.undo = undo;
		blockJam.isTutorialMode = tutorial;
		blockJam.detonateCover = Sprite<tk2dSlicedSprite>(go, "detonateCover", 0, 0, -6, 0, 0, false);
		return AutoFill(blockJam);
	}

	static GameObject SideMenuOverlay()
	{
		GameObject root = Root("SideMenuOverlay");
		GameObject anchor = Child(root, "anchor", SCREEN_LEFT, 0, -2);
		GameObject container = Child(anchor, "sideMenuContainer");
		GameObject bg = Sprite<tk2dSprite>(Child(container, "AnchorUC"), "bg", SIDE_MENU_WIDTH / 2, 0, 0.5f, SIDE_MENU_WIDTH, 36.8f).gameObject;
		bg.name = "bg";
		GameObject switchBtn = Child(container, "sideMenuSwitchBtn", SIDE_MENU_WIDTH, 17.25f, -1);
		Touchable(switchBtn, 1.4f, 2.3f).center = new Vector3(0.7f, 0, 0);
		Child(switchBtn, "switch", 0.6f).AddComponent<Renderer>().size = new Vector3(1.15f, 2.3f, 0);
		tk2dUIItem switchItem = switchBtn.AddComponent<tk2dUIItem>();
		switchItem.target = root;
		switchItem.downMethod = "OnDownSideMenuOnOffButton";
		Child(switchBtn, "shadow", 0, 0, 0, false);

		GameObject closeArea = Child(root, "btnCloseArea", SIDE_MENU_WIDTH / 2, 0, 1, false);
		Touchable(closeArea, 20.7f - SIDE_MENU_WIDTH, 36.8f);
		tk2dUIItem closeItem = closeArea.AddComponent<tk2dUIItem>();
		closeItem.target = root;
		closeItem.clickMethod = "OnClickCloseArea";

		var uis = new GameObject[2];
		var switches = new Dictionary<string, IOSSwitch[]>();
		string[] states = { "UpdateStateBGM", "UpdateStateSFX", "UpdateStateTheme", "UpdateStateHighQuality" };
		string[][] buttons =
		{
			new[] { "OnClickStore", "OnClickLeaderBoard", "OnClickAchievemnet", "OnClickAbout" },
			new[] { "OnClickRestart", "OnClickHome", "OnClickStore", "OnClickLeaderBoard", "OnClickAchievemnet", "OnClickAbout" },
		};
		for (int ui = 0; ui < 2; ui++)
		{
			uis[ui] = Child(container, ui == 0 ? "forMainSceneUI" : "forPlaySceneUI");
			float y = 13.5f;
			foreach (string method in buttons[ui])
			{
				Button(uis[ui], method, root, SIDE_MENU_WIDTH / 2, y, 8, 1.3f);
				y -= 1.6f;
			}
			foreach (string state in states)
			{
				if (!switches.ContainsKey(state)) switches[state] = new IOSSwitch[2];
				IOSSwitch s = Toggle<IOSSwitch>(uis[ui], state, root);
				s.transform.localPosition = new Vector3(SIDE_MENU_WIDTH / 2, y, -1);
				Child(s.gameObject, "day").AddComponent<tk2dSprite>();
				Child(s.gameObject, "night").AddComponent<tk2dSprite>();
				switches[state][ui] = s;
				y -= 1.6f;
			}
		}

		SideMenuOverlayHandler h = Handler<SideMenuOverlayHandler>(root, "cam", Scene.FindCameraForObject(root), "curtain", Child(root, "curtain"),
			"sideMenuContainer", container.transform, "sideMenuSwitchBtn", switchBtn.transform, "forMainSceneUI", uis[0], "forPlaySceneUI", uis[1],
			"btnCloseArea", closeArea, "switchBGM", switches[states[0]], "switchSFX", switches[states[1]],
			"switchTheme", switches[states[2]], "switchHighQuality", switches[states[3]]);
		return AutoFill(h).gameObject;
	}
	#endregion
}

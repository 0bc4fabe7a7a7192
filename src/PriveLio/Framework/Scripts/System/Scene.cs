using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

/// <summary>
/// Scenes, popups and the overlay, each a prefab from Resources with its own camera.
/// ChangeTo leaves the current scene and, after SceneChangeTime, enters the next one;
/// popups stack above the scene and call back with their result when closed.
/// </summary>
public static class Scene
{
	public static float SceneChangeTime = 1f;
	public static bool EnableAndroidEscapeEvent = false;

	const float SCENE_DEPTH = 0f;
	const float OVERLAY_DEPTH = 10f;
	const float POPUP_DEPTH = 20f;

	class Layer
	{
		public string name;
		public GameObject root;
		public Camera cam;
		public Action<object> callback;
		public T Handler<T>() where T : class { return root.GetComponent<T>(); }
	}

	class Runner : MonoBehaviour
	{
		public Layer scene;
		public Layer overlay;
		public readonly List<Layer> popups = new List<Layer>();
		public readonly List<string> history = new List<string>();
		public readonly Dictionary<Camera, GameObject> blockers = new Dictionary<Camera, GameObject>();
		public bool locked;
		public bool changing;

		void Update()
		{
			if (EnableAndroidEscapeEvent && Input.GetKeyDown(KeyCode.Escape) && !changing)
			{
				Layer top = popups.Count > 0 ? popups[popups.Count - 1] : scene;
				if (top != null) CallIfExists(top.root.GetComponent<IHandlerBase>(), "OnEscape");
			}
		}

		// the game ends: handlers let go of the events they listen to
		void OnDestroy()
		{
			try
			{
				foreach (Layer p in popups) p.Handler<IPopupWnd>().OnLeavePopup();
				if (scene != null && !changing) scene.Handler<IGameScene>().OnLeaveScene();
				if (overlay != null) overlay.Handler<IUIOverlay>().OnLeaveUIOveray();
			}
			catch (Exception e)
			{
				Debug.LogWarning("Scene teardown: " + e.Message);
			}
		}

		public IEnumerator coChange(string sceneName, object param)
		{
			changing = true;
			if (scene != null)
				scene.Handler<IGameScene>().OnLeaveScene();

			yield return new WaitForSeconds(SceneChangeTime);

			if (scene != null)
				UnityEngine.Object.Destroy(scene.root);
			scene = Open(sceneName, SCENE_DEPTH);
			changing = false;
			scene.Handler<IGameScene>().OnEnterScene(param);
		}
	}

	static Runner runner;

	static Runner R
	{
		get
		{
			if (runner == null)
				runner = new GameObject("Scene").AddComponent<Runner>();
			return runner;
		}
	}

	#region Scenes
	public static void ChangeTo(string sceneName, object param = null)
	{
		if (R.changing)
			return;

		if (R.scene != null)
			R.history.Add(R.scene.name);
		R.StartCoroutine(R.coChange(sceneName, param));
	}

	public static void Back()
	{
		if (R.changing || R.history.Count == 0)
			return;

		string sceneName = R.history[R.history.Count - 1];
		R.history.RemoveAt(R.history.Count - 1);
		R.StartCoroutine(R.coChange(sceneName, null));
	}

	public static string CurrentSceneName()
	{
		return R.scene != null ? R.scene.name : string.Empty;
	}
	#endregion

	#region Popups and overlay
	public static void ShowPopup(string popupName, object param = null, Action<object> callback = null)
	{
		Layer popup = Open(popupName, POPUP_DEPTH + R.popups.Count);
		popup.callback = callback;
		R.popups.Add(popup);
		popup.Handler<IPopupWnd>().OnEnterPopup(param);
	}

	public static void ClosePopup(object result = null)
	{
		if (R.popups.Count == 0)
			return;

		Layer popup = R.popups[R.popups.Count - 1];
		R.popups.RemoveAt(R.popups.Count - 1);
		popup.Handler<IPopupWnd>().OnLeavePopup();
		UnityEngine.Object.Destroy(popup.root);

		if (popup.callback != null)
			popup.callback(result);
	}

	public static void ShowOverlay(string overlayName)
	{
		if (R.overlay != null)
		{
			R.overlay.Handler<IUIOverlay>().OnLeaveUIOveray();
			UnityEngine.Object.Destroy(R.overlay.root);
		}

		R.overlay = Open(overlayName, OVERLAY_DEPTH);
		R.overlay.Handler<IUIOverlay>().OnEnterUIOveray(null);
	}

	/** the popups open now, the top one last */
	public static List<string> OpenPopupNames()
	{
		return R.popups.ConvertAll(p => p.name);
	}

	static Layer Open(string prefabName, float depth)
	{
		GameObject prefab = (GameObject)Resources.Load(prefabName);
		if (prefab == null)
			throw new ArgumentException("No prefab named " + prefabName);

		GameObject go = UnityEngine.Object.Instantiate(prefab);
		go.name = prefabName;
		Camera cam = go.GetComponentsInChildren<Camera>(true)[0];
		cam.depth = depth;
		go.SetActive(true);
		return new Layer { name = prefabName, root = go, cam = cam };
	}
	#endregion

	#region Curtain: locks and blocks
	public static bool IsCurtain()
	{
		return R.popups.Count > 0 || R.locked || R.changing;
	}

	public static void Lock()
	{
		R.locked = true;
	}

	public static void Unlock()
	{
		R.locked = false;
	}

	public static void LockWithMsg(string msg)
	{
		Debug.Log(msg);
		Lock();
	}

	public static void UnlockWithMsg()
	{
		Unlock();
	}

	/** puts a touch blocker in front of everything that camera shows */
	public static void Block(Camera cam)
	{
		if (cam == null)
			return;

		GameObject blocker;
		if (!R.blockers.TryGetValue(cam, out blocker) || blocker == null)
		{
			blocker = new GameObject("Blocker");
			blocker.transform.parent = cam.transform;
			blocker.transform.localPosition = new Vector3(0, 0, 1);
			blocker.AddComponent<BoxCollider>().size = new Vector3(1000, 1000, 1);
			blocker.AddComponent<tk2dUIItem>();
			R.blockers[cam] = blocker;
		}
		blocker.SetActive(true);
	}

	public static void BlockWithMsg(string msg, Camera cam)
	{
		Debug.Log(msg);
		Block(cam);
	}

	public static void UnBlock(Camera cam)
	{
		GameObject blocker;
		if (cam != null && R.blockers.TryGetValue(cam, out blocker) && blocker != null)
			blocker.SetActive(false);
	}
	#endregion

	#region Cameras and bounds
	public static Camera SceneCamera
	{
		get { return R.scene != null ? R.scene.cam : null; }
	}

	public static Camera PopupCamera
	{
		get { return R.popups.Count > 0 ? R.popups[R.popups.Count - 1].cam : null; }
	}

	public static Camera TopOverlayCamera
	{
		get { return R.overlay != null ? R.overlay.cam : null; }
	}

	public static Camera FindCameraForObject(GameObject go)
	{
		Transform t = go.transform;
		while (t.parent != null)
			t = t.parent;

		Camera[] cams = t.GetComponentsInChildren<Camera>(true);
		return cams.Length > 0 ? cams[0] : null;
	}

	/** world bounds of the active renderers and colliders under go */
	public static Bounds GetBound(GameObject go)
	{
		return Measure(go, true);
	}

	/** world bounds of the active renderers under go */
	public static Bounds GetRenderBound(GameObject go)
	{
		return Measure(go, false);
	}

	static Bounds Measure(GameObject go, bool withColliders)
	{
		var parts = new List<Bounds>();
		foreach (Renderer r in go.GetComponentsInChildren<Renderer>())
		{
			if (r.enabled)
				parts.Add(r.bounds);
		}

		if (withColliders)
		{
			foreach (BoxCollider c in go.GetComponentsInChildren<BoxCollider>())
			{
				if (c.enabled)
					parts.Add(c.bounds);
			}
		}

		if (parts.Count == 0)
			return new Bounds(go.transform.position, Vector3.zero);

		Bounds b = parts[0];
		foreach (Bounds p in parts)
			b.Encapsulate(p);
		return b;
	}
	#endregion

	/** calls the method on the live T, if there is one */
	public static void SendMessage<T>(string method, object arg = null) where T : Component
	{
		T target = UnityEngine.Object.FindObjectOfType<T>();
		if (target == null)
			return;

		if (arg == null)
			target.gameObject.SendMessage(method);
		else
			target.gameObject.SendMessage(method, arg);
	}

	static void CallIfExists(object target, string method)
	{
		if (target == null)
			return;

		for (Type t = target.GetType(); t != null; t = t.BaseType)
		{
			MethodInfo m = t.GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
			if (m != null)
			{
				m.Invoke(target, null);
				return;
			}
		}
	}
}

// Stand-in for 2D Toolkit (tk2d): a small working replacement of the sprites, text meshes, sprite
// animator and UI touch input the scripts use. Sprites and clips are blank placeholders.
using System.Collections.Generic;
using UnityEngine;

public class tk2dBaseSprite : MonoBehaviour
{
	public Color color = Color.white;
	public string spriteName = "";
}

public class tk2dSprite : tk2dBaseSprite { }

public class tk2dSlicedSprite : tk2dBaseSprite
{
	public Vector2 dimensions = new Vector2(100f, 100f);
}

public class tk2dTextMesh : MonoBehaviour
{
	public string text = "";
	public Color color = Color.white;
	public void Commit() { }
}

[System.Serializable]
public class tk2dSpriteAnimationFrame { }

[System.Serializable]
public class tk2dSpriteAnimationClip
{
	public string name;
	public tk2dSpriteAnimationFrame[] frames;
	public float fps = 30f;
}

public class tk2dSpriteAnimator : MonoBehaviour
{
	public tk2dSpriteAnimationClip[] library = new tk2dSpriteAnimationClip[0];
	tk2dSpriteAnimationClip current;
	float startedAt, length;

	public tk2dSpriteAnimationClip CurrentClip { get { return current; } }
	/** true until the clip has run its frames at its fps */
	public bool Playing { get { return current != null && Time.time < startedAt + length; } }

	public void Play(string clipName)
	{
		current = System.Array.Find(library, c => c.name == clipName);
		if (current == null) { Debug.LogError("tk2dSpriteAnimator: no clip " + clipName); return; }
		startedAt = Time.time;
		length = current.frames.Length / current.fps;
	}

	public void Stop() { length = 0; }
}

/** A touchable BoxCollider: it sends its target downMethod when pressed and clickMethod, with itself, when clicked. */
public class tk2dUIItem : MonoBehaviour
{
	public GameObject target;
	public string downMethod;
	public string clickMethod;

	internal void Down() { if (target != null && !string.IsNullOrEmpty(downMethod)) target.SendMessage(downMethod, this); }
	internal void Click() { if (target != null && !string.IsNullOrEmpty(clickMethod)) target.SendMessage(clickMethod, this); }
}

public class tk2dUIToggleButton : MonoBehaviour
{
	public bool isOn;
	public GameObject target;
	public string method;

	public bool IsOn { get { return isOn; } set { isOn = value; } }

	/** its tk2dUIItem's click flips it and tells the target */
	void OnToggleClick()
	{
		isOn = !isOn;
		if (target != null && !string.IsNullOrEmpty(method)) target.SendMessage(method, this);
	}
}

public class tk2dUIScrollableArea : MonoBehaviour
{
	public float ContentLength;
}

public class tk2dUIScrollPage : MonoBehaviour { }

/** Each frame it raycasts the mouse: the item pressed and held, and a release over that item clicks it. */
public class tk2dUIManager : MonoBehaviour
{
	static tk2dUIManager instance;
	tk2dUIItem pressed;

	public static tk2dUIManager Instance
	{
		get
		{
			if (instance == null) instance = new GameObject("tk2dUIManager").AddComponent<tk2dUIManager>();
			return instance;
		}
	}

	public tk2dUIItem PressedUIItem { get { return pressed; } }

	void Update()
	{
		if (Input.GetMouseButtonDown(0))
		{
			pressed = RaycastForUIItem(Input.mousePosition);
			if (pressed != null) pressed.Down();
		}
		else if (Input.GetMouseButtonUp(0))
		{
			tk2dUIItem released = pressed;
			pressed = null;
			if (released != null && released == RaycastForUIItem(Input.mousePosition)) released.Click();
		}
	}

	static Camera CameraOf(Component c, Dictionary<Transform, Camera> cameras)
	{
		Transform t = c.transform;
		while (t.parent != null) t = t.parent;
		Camera cam;
		if (!cameras.TryGetValue(t, out cam))
		{
			cam = t.GetComponent<Camera>() ?? t.GetComponentInChildren<Camera>();
			cameras[t] = cam = cam != null ? cam : Camera.main;
		}
		return cam;
	}

	/** the front-most active item, in front of its camera, whose enabled BoxCollider holds the screen point */
	public tk2dUIItem RaycastForUIItem(Vector2 screenPos)
	{
		tk2dUIItem best = null;
		float bestDepth = float.MinValue, bestZ = float.MaxValue;
		var cameras = new Dictionary<Transform, Camera>();
		foreach (tk2dUIItem item in Engine.FindObjectsOfType<tk2dUIItem>())
		{
			BoxCollider box = item.GetComponent<BoxCollider>();
			Camera cam = CameraOf(item, cameras);
			if (box == null || !box.enabled || cam == null) continue;
			Bounds b = box.bounds;
			if (b.max.z < cam.transform.position.z || !b.Contains2D(cam.ScreenToWorldPoint(screenPos))) continue;
			if (cam.depth > bestDepth || (cam.depth == bestDepth && b.center.z < bestZ))
			{
				best = item; bestDepth = cam.depth; bestZ = b.center.z;
			}
		}
		return best;
	}
}

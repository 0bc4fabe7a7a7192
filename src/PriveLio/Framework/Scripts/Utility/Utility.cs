using System;
using Holoville.HOTween;
using Holoville.HOTween.Core;
using UnityEngine;

/** one T for the program's life */
public static class DataContainer<T> where T : new()
{
	public static T Data = new T();
}

public class SingletonMonoBehaviour<T> : MonoBehaviour where T : MonoBehaviour
{
	static MonoBehaviour instance;

	public static T Instance
	{
		get { return instance == null ? null : (T)instance; }
	}

	protected virtual void Awake()
	{
		if (instance == null)
			instance = this;
	}

	public bool IsValid()
	{
		return instance == this;
	}
}

[Serializable]
public struct Point
{
	public int x;
	public int y;

	public Point(int x, int y)
	{
		this.x = x;
		this.y = y;
	}
}

public enum Flag
{
	OFF,
	ON,
}

namespace PriveLio.Diagnostics
{
	public static class Debugger
	{
		/** logs an error when the condition is false; the caller goes on */
		public static void Assert(bool condition, string message = "Assertion failed")
		{
			if (!condition)
				Debug.LogError(message);
		}
	}
}

namespace PriveLio
{
	public static class UnityExtensions
	{
		/** shakes it back and forth along direction, ending where it was */
		public static Tweener Shake(this GameObject go, float seconds, Vector2 direction)
		{
			const int SHAKES = 6;
			HOTween.Complete(go.transform.GetInstanceID());

			TweenParms parms = new TweenParms()
				.Prop("localPosition", (Vector3)(direction * 0.3f), true)
				.IntId(go.transform.GetInstanceID())
				.Loops(SHAKES, LoopType.Yoyo)
				.Ease(EaseType.EaseInOutQuad);
			return HOTween.To(go.transform, seconds / SHAKES, parms);
		}

		/** fades every sprite and label under go from clear to alpha */
		public static Sequence FadeInRecursively(this GameObject go, float seconds, float alpha, TweenDelegate.TweenCallback callback)
		{
			Sequence seq = callback != null ? new Sequence(new SequenceParms().OnComplete(callback)) : new Sequence();

			foreach (tk2dBaseSprite sprite in go.GetComponentsInChildren<tk2dBaseSprite>())
				seq.Insert(0, Fade(sprite, sprite.color, seconds, alpha, c => sprite.color = c));
			foreach (TextMesh label in go.GetComponentsInChildren<TextMesh>())
				seq.Insert(0, Fade(label, label.color, seconds, alpha, c => label.color = c));

			seq.Play();
			return seq;
		}

		static Tweener Fade(object target, Color color, float seconds, float alpha, Action<Color> set)
		{
			set(new Color(color.r, color.g, color.b, 0f));
			return HOTween.To(target, seconds, new TweenParms().Prop("color", new Color(color.r, color.g, color.b, alpha)).Ease(EaseType.Linear));
		}

		public static void SetLocalPositionY(this Transform t, float y)
		{
			Vector3 pos = t.localPosition;
			t.localPosition = new Vector3(pos.x, y, pos.z);
		}
	}
}

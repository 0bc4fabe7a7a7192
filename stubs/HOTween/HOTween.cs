// Stand-in for the HOTween tween engine (Holoville.HOTween): a small working replacement. Tweens move
// Vector3, rotation, Color and float members over engine time, driven each frame by a hidden MonoBehaviour.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using Holoville.HOTween.Core;
using Holoville.HOTween.Plugins;
using UnityEngine;

namespace Holoville.HOTween.Core
{
	public static class TweenDelegate
	{
		public delegate void TweenCallback();
	}
}

namespace Holoville.HOTween.Plugins.Core
{
	public enum PathType { Linear, Curved }
}

namespace Holoville.HOTween.Plugins
{
	using Holoville.HOTween.Plugins.Core;

	public abstract class ABSTweenPlugin
	{
		internal EaseType? ease;
	}

	/** a rotation tweened by its euler angles, so it may turn past 360 */
	public class PlugQuaternion : ABSTweenPlugin
	{
		internal readonly Vector3 euler;
		public PlugQuaternion(Vector3 endEuler, EaseType easeType) { euler = endEuler; ease = easeType; }
		public PlugQuaternion Beyond360() { return this; }
	}

	/** a position moved along the points of a path */
	public class PlugVector3Path : ABSTweenPlugin
	{
		internal readonly Vector3[] points;
		public PlugVector3Path(Vector3[] path, PathType pathType) { points = (Vector3[])path.Clone(); }
	}
}

namespace Holoville.HOTween
{
	public enum EaseType { Linear, EaseOutQuad, EaseInOutQuad, EaseInQuart, EaseOutBack, EaseOutElastic, EaseOutBounce }
	public enum LoopType { Restart, Yoyo }

	public abstract class TweenParmsBase<T> where T : TweenParmsBase<T>
	{
		internal int intId = -1;
		internal string id;
		internal int loops = 1;
		internal LoopType loopType;
		internal TweenDelegate.TweenCallback onStart, onUpdate, onComplete;

		public T IntId(int value) { intId = value; return (T)this; }
		public T Id(string value) { id = value; return (T)this; }
		public T Loops(int count, LoopType type = LoopType.Restart) { loops = count; loopType = type; return (T)this; }
		public T OnStart(TweenDelegate.TweenCallback callback) { onStart = callback; return (T)this; }
		public T OnUpdate(TweenDelegate.TweenCallback callback) { onUpdate = callback; return (T)this; }
		public T OnComplete(TweenDelegate.TweenCallback callback) { onComplete = callback; return (T)this; }

		internal void ApplyTo(ABSTweenComponent t)
		{
			t.intId = intId; t.id = id; t.loops = loops; t.loopType = loopType;
			t.onStart = onStart; t.onUpdate = onUpdate; t.onComplete = onComplete;
		}
	}

	public class TweenParms : TweenParmsBase<TweenParms>
	{
		internal readonly List<KeyValuePair<string, object>> props = new List<KeyValuePair<string, object>>();
		internal readonly List<bool> relative = new List<bool>();
		internal EaseType ease = EaseType.EaseOutQuad;
		internal float delay;

		public TweenParms Prop(string name, object endValue, bool isRelative = false)
		{
			props.Add(new KeyValuePair<string, object>(name, endValue));
			relative.Add(isRelative);
			return this;
		}
		public TweenParms Ease(EaseType type, float amplitude = 1f, float period = 0f) { ease = type; return this; }
		public TweenParms Delay(float seconds) { delay = seconds; return this; }
	}

	public class SequenceParms : TweenParmsBase<SequenceParms> { }

	public abstract class ABSTweenComponent
	{
		internal int intId = -1;
		internal string id;
		internal int loops = 1;
		internal LoopType loopType;
		internal TweenDelegate.TweenCallback onStart, onUpdate, onComplete;
		internal float elapsed, delay;
		internal bool started, isComplete, killed;

		public float duration { get; protected set; }
		public bool isDone { get { return isComplete || killed; } }
		internal float fullDuration { get { return loops < 0 ? float.PositiveInfinity : delay + duration * loops; } }

		internal virtual void Startup() { }
		internal abstract void Render(float loopTime, bool forward);

		/** moves to this time from the tween's start, delay and loops included */
		internal void GoTo(float time)
		{
			if (killed || isComplete) return;
			elapsed = time;
			float t = time - delay;
			if (t < 0) return;
			if (!started)
			{
				started = true;
				Startup();
				if (onStart != null) onStart();
			}
			if (t >= fullDuration - delay)
			{
				Finish();
				return;
			}
			int loop = duration > 0 ? (int)(t / duration) : 0;
			float lt = t - loop * duration;
			bool backwards = loopType == LoopType.Yoyo && loop % 2 == 1;
			Render(backwards ? duration - lt : lt, !backwards);
			if (onUpdate != null) onUpdate();
		}

		void Finish()
		{
			if (!started)
			{
				started = true;
				Startup();
				if (onStart != null) onStart();
			}
			bool backwards = loopType == LoopType.Yoyo && loops > 0 && loops % 2 == 0;
			Render(backwards ? 0 : duration, true);
			if (onUpdate != null) onUpdate();
			isComplete = true;
			if (onComplete != null) onComplete();
		}

		public void Play() { HOTween.Add(this); }
		public void Kill() { killed = true; }

		/** jumps to the end and fires OnComplete; an endless tween is only stopped */
		public void Complete()
		{
			if (isDone) return;
			if (loops < 0) { killed = true; return; }
			Finish();
		}

		public IEnumerator WaitForCompletion()
		{
			while (!isDone) yield return null;
		}
	}

	public class Tweener : ABSTweenComponent
	{
		readonly object target;
		readonly TweenParms parms;
		readonly bool from;
		readonly List<Action<float>> setters = new List<Action<float>>();

		internal Tweener(object target, float duration, TweenParms parms, bool from)
		{
			this.target = target; this.parms = parms; this.from = from;
			this.duration = duration;
			delay = parms.delay;
			parms.ApplyTo(this);
			if (from) Startup();
		}

		internal override void Startup()
		{
			if (setters.Count > 0) return;
			for (int i = 0; i < parms.props.Count; i++)
			{
				string name = parms.props[i].Key;
				object end = parms.props[i].Value;
				Type type = target.GetType();
				PropertyInfo p = type.GetProperty(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
				FieldInfo f = p == null ? type.GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic) : null;
				Func<object> get = () => p != null ? p.GetValue(target) : f.GetValue(target);
				Action<object> set = v => { if (p != null) p.SetValue(target, v); else f.SetValue(target, v); };
				object start = get();
				EaseType ease = parms.ease;
				ABSTweenPlugin plugin = end as ABSTweenPlugin;
				if (plugin != null && plugin.ease.HasValue) ease = plugin.ease.Value;
				Func<float, float> curve = t => Ease(ease, duration > 0 ? t / duration : 1f);
				setters.Add(MakeSetter(start, end, parms.relative[i], set, curve));
			}
		}

		Action<float> MakeSetter(object start, object end, bool relative, Action<object> set, Func<float, float> curve)
		{
			if (start is Quaternion)
			{
				Vector3 a = ((Quaternion)start).eulerAngles;
				Vector3 b = end is PlugQuaternion ? ((PlugQuaternion)end).euler : end is Quaternion ? ((Quaternion)end).eulerAngles : (Vector3)end;
				if (!(end is PlugQuaternion)) b = a + new Vector3(Shortest(b.x - a.x), Shortest(b.y - a.y), Shortest(b.z - a.z));
				if (from) { set(Quaternion.Euler(b)); Vector3 s = a; a = b; b = s; }
				return t => set(Quaternion.Euler(Vector3.Lerp(a, b, curve(t))));
			}
			if (end is PlugVector3Path)
			{
				Vector3[] pts = ((PlugVector3Path)end).points;
				return t =>
				{
					float k = curve(t) * (pts.Length - 1);
					int i = Math.Min((int)k, pts.Length - 2);
					set(Vector3.Lerp(pts[i], pts[i + 1], k - i));
				};
			}
			if (start is Vector3)
			{
				Vector3 a = (Vector3)start, b = relative ? a + (Vector3)end : (Vector3)end;
				if (from) { set(b); Vector3 s = a; a = b; b = s; }
				return t => set(Vector3.Lerp(a, b, curve(t)));
			}
			if (start is Color)
			{
				Color a = (Color)start, b = (Color)end;
				if (from) { set(b); Color s = a; a = b; b = s; }
				return t => set(Color.Lerp(a, b, curve(t)));
			}
			float fa = Convert.ToSingle(start), fb = Convert.ToSingle(end) + (relative ? fa : 0);
			if (from) { set(fb); float s = fa; fa = fb; fb = s; }
			return t => set(fa + (fb - fa) * curve(t));
		}

		static float Shortest(float d) { d %= 360f; return d > 180f ? d - 360f : d < -180f ? d + 360f : d; }

		internal override void Render(float loopTime, bool forward)
		{
			foreach (Action<float> s in setters) s(loopTime);
		}

		static float Ease(EaseType type, float t)
		{
			t = Mathf.Clamp01(t);
			switch (type)
			{
				case EaseType.Linear: return t;
				case EaseType.EaseOutQuad: return t * (2 - t);
				case EaseType.EaseInOutQuad: return t < 0.5f ? 2 * t * t : -1 + (4 - 2 * t) * t;
				case EaseType.EaseInQuart: return t * t * t * t;
				case EaseType.EaseOutBack: { float s = 1.70158f, u = t - 1; return u * u * ((s + 1) * u + s) + 1; }
				case EaseType.EaseOutElastic: return t >= 1 ? 1 : Mathf.Pow(2, -10 * t) * Mathf.Sin((t - 0.075f) * (2 * Mathf.PI) / 0.3f) + 1;
				default:
					if (t < 1 / 2.75f) return 7.5625f * t * t;
					if (t < 2 / 2.75f) { t -= 1.5f / 2.75f; return 7.5625f * t * t + 0.75f; }
					if (t < 2.5f / 2.75f) { t -= 2.25f / 2.75f; return 7.5625f * t * t + 0.9375f; }
					t -= 2.625f / 2.75f; return 7.5625f * t * t + 0.984375f;
			}
		}
	}

	/** tweens, callbacks and intervals on one timeline */
	public class Sequence : ABSTweenComponent
	{
		readonly List<KeyValuePair<float, ABSTweenComponent>> items = new List<KeyValuePair<float, ABSTweenComponent>>();
		readonly List<KeyValuePair<float, TweenDelegate.TweenCallback>> callbacks = new List<KeyValuePair<float, TweenDelegate.TweenCallback>>();
		float lastTime = -1f;

		public Sequence() { }
		public Sequence(SequenceParms parms) { parms.ApplyTo(this); }

		public int loops { get { return base.loops; } set { base.loops = value; } }

		public void Insert(float time, ABSTweenComponent tween)
		{
			HOTween.Remove(tween);
			items.Add(new KeyValuePair<float, ABSTweenComponent>(time, tween));
			duration = Math.Max(duration, time + tween.fullDuration);
		}

		public void Append(ABSTweenComponent tween) { Insert(duration, tween); }
		public void AppendInterval(float seconds) { duration += seconds; }
		public void AppendCallback(TweenDelegate.TweenCallback callback) { callbacks.Add(new KeyValuePair<float, TweenDelegate.TweenCallback>(duration, callback)); }

		internal override void Render(float loopTime, bool forward)
		{
			if (loopTime < lastTime) lastTime = -1f;
			foreach (var item in items)
			{
				if (loopTime >= item.Key || item.Value.started) Restart(item.Value, loopTime - item.Key);
			}
			foreach (var cb in callbacks.ToArray())
			{
				if (cb.Key > lastTime && cb.Key <= loopTime) cb.Value();
			}
			lastTime = loopTime;
		}

		static void Restart(ABSTweenComponent t, float time)
		{
			if (t.isComplete && time < t.fullDuration) t.isComplete = false;
			if (time >= t.fullDuration && t.isComplete) return;
			t.GoTo(Math.Max(0, time));
		}
	}

	public static class HOTween
	{
		static readonly List<ABSTweenComponent> running = new List<ABSTweenComponent>();
		static Driver driver;

		/** the hidden MonoBehaviour that moves every running tween each frame */
		class Driver : MonoBehaviour
		{
			void Update()
			{
				foreach (ABSTweenComponent t in running.ToArray())
				{
					if (!t.isDone) t.GoTo(t.elapsed + Time.deltaTime);
				}
				running.RemoveAll(t => t.isDone);
			}
		}

		internal static void Add(ABSTweenComponent t)
		{
			if (driver == null)
			{
				running.Clear();
				driver = new GameObject("HOTween").AddComponent<Driver>();
			}
			if (!running.Contains(t)) running.Add(t);
		}

		internal static void Remove(ABSTweenComponent t) { running.Remove(t); }

		public static Tweener To(object target, float duration, TweenParms parms)
		{
			var t = new Tweener(target, duration, parms, false);
			Add(t);
			return t;
		}

		public static Tweener From(object target, float duration, TweenParms parms)
		{
			var t = new Tweener(target, duration, parms, true);
			Add(t);
			return t;
		}

		static List<ABSTweenComponent> Matching(Predicate<ABSTweenComponent> match) { return running.FindAll(t => !t.isDone && match(t)); }

		public static void Complete(int intId) { foreach (var t in Matching(t => t.intId == intId)) t.Complete(); }
		public static void Complete(string id) { foreach (var t in Matching(t => t.id == id)) t.Complete(); }
		public static void Kill(int intId) { foreach (var t in Matching(t => t.intId == intId)) t.Kill(); }
		public static bool IsTweening(int intId) { return Matching(t => t.intId == intId).Count > 0; }
	}
}

// Stand-in for the Unity engine (UnityEngine): MonoBehaviour life, coroutines, Invoke and the frame loop
// that the host (player/, tests) steps with a fixed delta.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class YieldInstruction { }

	public class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal IEnumerator routine;
		internal MonoBehaviour owner;
		internal string methodName;
		internal bool done;
		internal Func<bool> waitUntil;

		/** one step at most a call: a yielded coroutine resumes no earlier than a later frame, as in Unity */
		internal void Advance()
		{
			if (!done && (waitUntil == null || waitUntil()))
			{
				waitUntil = null;
				bool more;
				try { more = routine.MoveNext(); }
				catch (Exception e) { Debug.LogException(e); more = false; }
				if (!more || owner == null) { done = true; return; }
				object y = routine.Current;
				if (y == null) { int frame = Engine.Frame; waitUntil = () => Engine.Frame > frame; }
				else if (y is WaitForSeconds) { float at = Time.time + ((WaitForSeconds)y).seconds - 1e-4f; waitUntil = () => Time.time >= at; }
				else if (y is Coroutine) { Coroutine c = (Coroutine)y; waitUntil = () => c.done; }
				else if (y is IEnumerator) { Coroutine c = owner.StartCoroutine((IEnumerator)y); waitUntil = () => c.done; }
				else if (y is WWW) { WWW w = (WWW)y; waitUntil = () => w.isDone; }
				else { int frame = Engine.Frame; waitUntil = () => Engine.Frame > frame; }
			}
		}
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool awoken, started;
		internal readonly List<Coroutine> coroutines = new List<Coroutine>();

		public static void print(object message) { Debug.Log(message); }

		public Coroutine StartCoroutine(IEnumerator routine) { return Begin(routine, null); }

		public Coroutine StartCoroutine(string methodName, object value = null)
		{
			MethodInfo m = Engine.FindMethod(GetType(), methodName);
			object[] args = m.GetParameters().Length == 1 ? new[] { value } : null;
			return Begin((IEnumerator)m.Invoke(this, args), methodName);
		}

		Coroutine Begin(IEnumerator routine, string methodName)
		{
			var c = new Coroutine { routine = routine, owner = this, methodName = methodName };
			if (!gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
				c.done = true;
				return c;
			}
			coroutines.Add(c);
			c.Advance();
			return c;
		}

		public void StopCoroutine(string methodName)
		{
			foreach (Coroutine c in coroutines)
			{
				if (c.methodName == methodName) c.done = true;
			}
		}

		public void StopAllCoroutines()
		{
			foreach (Coroutine c in coroutines) c.done = true;
		}

		public void Invoke(string methodName, float time) { Engine.invokes.Add(new Engine.Pending { owner = this, method = methodName, at = Time.time + time - 1e-4f }); }

		public void CancelInvoke() { Engine.invokes.RemoveAll(p => p.owner == this); }
		public void CancelInvoke(string methodName) { Engine.invokes.RemoveAll(p => p.owner == this && p.method == methodName); }
	}

	/** The host's side of the engine: it steps frames and keeps every live component. */
	public static class Engine
	{
		public const float DeltaTime = 1f / 60f;
		public static int Frame { get; private set; }
		/** exceptions the scripts threw, logged as the engine logs them */
		public static readonly List<Exception> Exceptions = new List<Exception>();

		internal struct Pending { public MonoBehaviour owner; public string method; public float at; }
		internal static readonly List<Pending> invokes = new List<Pending>();
		static readonly List<Component> all = new List<Component>();
		static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

		internal static void Register(Component c) { all.Add(c); }

		public static List<Component> Components()
		{
			all.RemoveAll(c => c.destroyed);
			return new List<Component>(all);
		}

		public static List<T> FindObjectsOfType<T>(bool includeInactive = false)
		{
			var found = new List<T>();
			foreach (Component c in Components())
			{
				if (c is T && (includeInactive || c.gameObject.activeInHierarchy)) found.Add((T)(object)c);
			}
			return found;
		}

		internal static MethodInfo FindMethod(Type type, string name)
		{
			var key = (type, name);
			MethodInfo found;
			if (methods.TryGetValue(key, out found)) return found;
			for (Type t = type; t != null && found == null; t = t.BaseType)
				found = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
			methods[key] = found;
			return found;
		}

		internal static void Call(object target, MethodInfo m, bool hasValue, object value)
		{
			ParameterInfo[] ps = m.GetParameters();
			object[] args = ps.Length == 0 ? null : new[] { hasValue ? value : ps[0].HasDefaultValue ? ps[0].DefaultValue : null };
			try { m.Invoke(target, args); }
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
		}

		internal static void Invoke(Component c, string methodName, object value = null)
		{
			MethodInfo m = FindMethod(c.GetType(), methodName);
			if (m != null) Call(c, m, value != null, value);
		}

		internal static void Wake(Component c)
		{
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb == null || c.destroyed) return;
			if (!mb.awoken)
			{
				mb.awoken = true;
				Invoke(mb, "Awake");
			}
			if (mb.enabled && mb.gameObject.activeInHierarchy) Invoke(mb, "OnEnable");
		}

		internal static void Activate(GameObject go)
		{
			if (!go.activeInHierarchy) return;
			foreach (Component c in go.components.ToArray()) Wake(c);
			foreach (Transform child in go.transform.children.ToArray())
			{
				if (child.gameObject.activeSelf) Activate(child.gameObject);
			}
		}

		internal static void Deactivate(GameObject go)
		{
			foreach (Component c in go.components.ToArray())
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb == null) continue;
				mb.StopAllCoroutines();
				if (mb.awoken && mb.enabled) Invoke(mb, "OnDisable");
			}
			foreach (Transform child in go.transform.children.ToArray())
			{
				if (child.gameObject.activeSelf) Deactivate(child.gameObject);
			}
		}

		internal static void DestroyTree(GameObject go)
		{
			if (go.destroyed) return;
			if (go.activeInHierarchy) Deactivate(go);
			foreach (Transform child in go.transform.children.ToArray()) DestroyTree(child.gameObject);
			foreach (Component c in go.components.ToArray())
			{
				if (c is MonoBehaviour && ((MonoBehaviour)c).awoken) Invoke(c, "OnDestroy");
				c.destroyed = true;
			}
			if (go.transform.parent != null) go.transform.parent.children.Remove(go.transform);
			go.destroyed = true;
		}

		internal static void DestroyComponent(Component c)
		{
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb != null && c.gameObject.activeInHierarchy && mb.awoken)
			{
				mb.StopAllCoroutines();
				if (mb.enabled) Invoke(mb, "OnDisable");
				Invoke(mb, "OnDestroy");
			}
			c.gameObject.components.Remove(c);
			c.destroyed = true;
		}

		/** One frame: time moves on, then Start, Update, coroutines and Invoke, in the engine's order. */
		public static void Step()
		{
			Frame++;
			Time.deltaTime = DeltaTime;
			Time.time += DeltaTime;
			List<Component> live = Components();
			foreach (Component c in live)
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb == null || mb.started || mb.destroyed || !mb.enabled || !mb.gameObject.activeInHierarchy) continue;
				mb.started = true;
				Invoke(mb, "Start");
			}
			foreach (Component c in live)
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb == null || !mb.started || mb.destroyed || !mb.enabled || !mb.gameObject.activeInHierarchy) continue;
				Invoke(mb, "Update");
			}
			foreach (Component c in live)
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb == null || mb.coroutines.Count == 0) continue;
				foreach (Coroutine co in mb.coroutines.ToArray()) co.Advance();
				mb.coroutines.RemoveAll(co => co.done);
			}
			foreach (Pending p in invokes.ToArray())
			{
				if (p.at > Time.time) continue;
				invokes.Remove(p);
				if (p.owner != null) Invoke(p.owner, p.method);
			}
			Input.EndFrame();
		}

		public static void Step(float seconds)
		{
			for (int i = (int)Math.Round(seconds / DeltaTime); i > 0; i--) Step();
		}

		/** Sends the engine's pause and quit messages to every live script. */
		public static void SendToAll(string message, object value = null)
		{
			foreach (MonoBehaviour mb in FindObjectsOfType<MonoBehaviour>()) Invoke(mb, message, value);
		}

		/** Ends the running game: every object but the assets is destroyed, as when the process exits, and the saved prefs are read again. */
		public static void Reset()
		{
			foreach (Component c in Components())
			{
				if (c.transform.parent == null && !Resources.IsAsset(c.gameObject)) DestroyTree(c.gameObject);
			}
			all.Clear();
			invokes.Clear();
			Exceptions.Clear();
			Time.time = 0;
			Application.quitRequested = false;
			PlayerPrefs.Load();
		}
	}
}

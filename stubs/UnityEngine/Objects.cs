// Stand-in for the Unity engine (UnityEngine): objects, game objects, components, transforms and Instantiate.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	[AttributeUsage(AttributeTargets.Field)] public class SerializeField : Attribute { }
	[AttributeUsage(AttributeTargets.Field)] public class HideInInspector : Attribute { }

	public class Object
	{
		static int nextId;
		readonly int id = ++nextId;
		internal bool destroyed;
		string objectName = "";

		public virtual string name { get { return objectName; } set { objectName = value; } }
		public int GetInstanceID() { return id; }
		public override string ToString() { return name; }
		public override bool Equals(object o) { return ReferenceEquals(this, o); }
		public override int GetHashCode() { return id; }

		/** a destroyed object compares equal to null, as in the engine */
		public static bool operator ==(Object a, Object b)
		{
			bool aNull = (object)a == null || a.destroyed, bNull = (object)b == null || b.destroyed;
			return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }

		public static T Instantiate<T>(T original) where T : Object { return (T)Instantiate((Object)original); }

		public static Object Instantiate(Object original)
		{
			Component c = original as Component;
			GameObject source = c != null ? c.gameObject : (GameObject)original;
			var map = new Dictionary<Object, Object>();
			GameObject clone = CloneTree(source, null, map);
			foreach (var pair in map)
			{
				if (pair.Key is Component && !(pair.Key is Transform))
					CopySerializedFields(pair.Key, pair.Value, map);
			}
			if (clone.activeInHierarchy)
				Engine.Activate(clone);
			return c != null ? map[c] : clone;
		}

		static GameObject CloneTree(GameObject src, Transform parent, Dictionary<Object, Object> map)
		{
			var go = new GameObject(src.name);
			go.active = src.active;
			map[src] = go;
			map[src.transform] = go.transform;
			go.transform.parentTransform = parent;
			if (parent != null) parent.children.Add(go.transform);
			go.transform.localPosition = src.transform.localPosition;
			go.transform.localScale = src.transform.localScale;
			go.transform.localRotation = src.transform.localRotation;
			foreach (Component sc in src.components)
			{
				if (sc is Transform) continue;
				map[sc] = go.AttachRaw(sc.GetType());
			}
			foreach (Transform child in src.transform.children.ToArray())
				CloneTree(child.gameObject, go.transform, map);
			return go;
		}

		/** public or [SerializeField] instance fields, as the engine serializes them */
		internal static void CopySerializedFields(object from, object to, Dictionary<Object, Object> map)
		{
			for (Type t = from.GetType(); t != null && t != typeof(Object); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					bool serialized = (f.IsPublic && !f.IsNotSerialized) || f.IsDefined(typeof(SerializeField), false);
					if (!serialized || f.IsInitOnly || typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
					f.SetValue(to, MapValue(f.GetValue(from), map));
				}
			}
		}

		static object MapValue(object v, Dictionary<Object, Object> map)
		{
			Object o = v as Object;
			if ((object)o != null) return map.TryGetValue(o, out Object m) ? m : o;
			Array array = v as Array;
			if (array != null)
			{
				Array copy = (Array)array.Clone();
				for (int i = 0; i < copy.Length; i++) copy.SetValue(MapValue(copy.GetValue(i), map), i);
				return copy;
			}
			IList list = v as IList;
			if (list != null && v.GetType().IsGenericType)
			{
				IList copy = (IList)Activator.CreateInstance(v.GetType());
				foreach (object e in list) copy.Add(MapValue(e, map));
				return copy;
			}
			return v;
		}

		public static void Destroy(Object o) { DestroyImmediate(o); }

		public static void DestroyImmediate(Object o, bool allowDestroyingAssets = false)
		{
			if (o == null) return;
			GameObject go = o as GameObject;
			if (go != null) { Engine.DestroyTree(go); return; }
			Component c = o as Component;
			if (c != null) { Engine.DestroyComponent(c); return; }
			o.destroyed = true;
		}

		public static T FindObjectOfType<T>() where T : Object
		{
			foreach (Component c in Engine.Components())
			{
				if (c is T && c.gameObject.activeInHierarchy) return (T)(object)c;
			}
			return null;
		}
	}

	public class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool active = true;
		public readonly Transform transform;

		public GameObject(string name = "GameObject")
		{
			this.name = name;
			transform = (Transform)AttachRaw(typeof(Transform));
		}

		public GameObject gameObject { get { return this; } }
		public bool activeSelf { get { return active; } }
		public bool activeInHierarchy { get { return active && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }

		public void SetActive(bool value)
		{
			if (active == value || destroyed) return;
			bool was = activeInHierarchy;
			active = value;
			if (was != activeInHierarchy)
			{
				if (value) Engine.Activate(this);
				else Engine.Deactivate(this);
			}
		}

		internal Component AttachRaw(Type type)
		{
			var c = (Component)Activator.CreateInstance(type, true);
			c.owner = this;
			components.Add(c);
			Engine.Register(c);
			return c;
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		public Component AddComponent(Type type)
		{
			Component c = AttachRaw(type);
			if (activeInHierarchy) Engine.Wake(c);
			return c;
		}

		public T GetComponent<T>()
		{
			foreach (Component c in components)
			{
				if (c is T && !c.destroyed) return (T)(object)c;
			}
			return default(T);
		}

		public T GetComponentInChildren<T>()
		{
			T[] all = GetComponentsInChildren<T>();
			return all.Length > 0 ? all[0] : default(T);
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive = false)
		{
			var found = new List<T>();
			Collect(transform, includeInactive, found);
			return found.ToArray();
		}

		static void Collect<T>(Transform t, bool includeInactive, List<T> found)
		{
			if (!includeInactive && !t.gameObject.activeInHierarchy) return;
			foreach (Component c in t.gameObject.components)
			{
				if (c is T && !c.destroyed) found.Add((T)(object)c);
			}
			foreach (Transform child in t.children.ToArray()) Collect(child, includeInactive, found);
		}

		public void SendMessage(string methodName) { Dispatch(methodName, false, null); }
		public void SendMessage(string methodName, object value) { Dispatch(methodName, true, value); }

		void Dispatch(string methodName, bool hasValue, object value)
		{
			bool received = false;
			foreach (Component c in components.ToArray())
			{
				MethodInfo m = Engine.FindMethod(c.GetType(), methodName);
				if (m == null || !(c is MonoBehaviour)) continue;
				received = true;
				Engine.Call(c, m, hasValue, value);
			}
			if (!received)
				Debug.LogError(string.Format("SendMessage {0} has no receiver on {1}!", methodName, name));
		}
	}

	public class Component : Object
	{
		internal GameObject owner;
		public GameObject gameObject { get { return owner; } }
		public Transform transform { get { return owner.transform; } }
		public override string name { get { return owner.name; } set { owner.name = value; } }
		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public T GetComponent<T>() { return owner.GetComponent<T>(); }
		public T GetComponentInChildren<T>() { return owner.GetComponentInChildren<T>(); }
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return owner.GetComponentsInChildren<T>(includeInactive); }
		public void SendMessage(string methodName) { owner.SendMessage(methodName); }
		public void SendMessage(string methodName, object value) { owner.SendMessage(methodName, value); }
	}

	public class Behaviour : Component
	{
		[SerializeField] bool enabledState = true;
		public bool enabled
		{
			get { return enabledState; }
			set
			{
				if (enabledState == value) return;
				enabledState = value;
				if (this is MonoBehaviour && gameObject.activeInHierarchy && ((MonoBehaviour)this).awoken)
					Engine.Invoke(this, value ? "OnEnable" : "OnDisable");
			}
		}
	}

	public class Transform : Component, IEnumerable
	{
		internal Transform parentTransform;
		internal readonly List<Transform> children = new List<Transform>();
		public Vector3 localPosition = Vector3.zero;
		public Vector3 localScale = Vector3.one;
		public Quaternion localRotation = Quaternion.identity;

		public Transform parent { get { return parentTransform; } set { SetParent(value, true); } }

		public void SetParent(Transform newParent, bool worldPositionStays)
		{
			if (parentTransform == newParent) return;
			Vector3 pos = position, scale = lossyScale;
			bool was = gameObject.activeInHierarchy;
			if (parentTransform != null) parentTransform.children.Remove(this);
			parentTransform = newParent;
			if (newParent != null) newParent.children.Add(this);
			if (worldPositionStays)
			{
				position = pos;
				Vector3 ps = newParent != null ? newParent.lossyScale : Vector3.one;
				localScale = new Vector3(scale.x / ps.x, scale.y / ps.y, scale.z / ps.z);
			}
			if (was != gameObject.activeInHierarchy)
			{
				if (was) Engine.Deactivate(gameObject);
				else Engine.Activate(gameObject);
			}
		}

		public Quaternion rotation
		{
			get { return parentTransform == null ? localRotation : parentTransform.rotation * localRotation; }
			set { localRotation = parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * value; }
		}
		public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
		public Vector3 lossyScale { get { return parentTransform == null ? localScale : Vector3.Scale(parentTransform.lossyScale, localScale); } }

		public Vector3 position
		{
			get { return parentTransform == null ? localPosition : parentTransform.TransformPoint(localPosition); }
			set { localPosition = parentTransform == null ? value : parentTransform.InverseTransformPoint(value); }
		}

		public Vector3 TransformPoint(Vector3 p) { return position + rotation * Vector3.Scale(lossyScale, p); }

		public Vector3 InverseTransformPoint(Vector3 p)
		{
			Vector3 s = lossyScale, local = Quaternion.Inverse(rotation) * (p - position);
			return new Vector3(local.x / s.x, local.y / s.y, local.z / s.z);
		}

		public int childCount { get { return children.Count; } }
		public Transform GetChild(int index) { return children[index]; }
		public IEnumerator GetEnumerator() { return children.ToArray().GetEnumerator(); }

		/** a child by name, or by a path such as "a/b" */
		public Transform Find(string path)
		{
			Transform t = this;
			foreach (string part in path.Split('/'))
			{
				t = t.children.Find(c => c.name == part);
				if (t == null) return null;
			}
			return t;
		}
	}
}

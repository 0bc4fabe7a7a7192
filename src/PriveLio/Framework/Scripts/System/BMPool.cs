using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A pooled object: BMPool hands it out OCCUPIED and takes it back ABANDONED.
/// </summary>
public class BMRecycler : MonoBehaviour
{
	public RECYCLE_STATE State { get; set; }

	public virtual void Release()
	{
	}

	// still in use when its scene goes: let go as if abandoned
	void OnDestroy()
	{
		if (State == RECYCLE_STATE.OCCUPIED)
			Release();
	}
}

/// <summary>
/// Instances of prefabs from Resources, reused once abandoned.
/// </summary>
public static class BMPool
{
	static readonly Dictionary<string, List<BMRecycler>> pools = new Dictionary<string, List<BMRecycler>>();

	static List<BMRecycler> Pool(string prefabName)
	{
		List<BMRecycler> pool;
		if (!pools.TryGetValue(prefabName, out pool))
			pools[prefabName] = pool = new List<BMRecycler>();

		pool.RemoveAll(item => item == null);
		return pool;
	}

	public static T GetItem<T>(string prefabName, Transform parent) where T : Component
	{
		List<BMRecycler> pool = Pool(prefabName);
		BMRecycler item = pool.Find(r => r.State == RECYCLE_STATE.ABANDONED);

		if (item == null)
		{
			GameObject go = Object.Instantiate((GameObject)Resources.Load(prefabName));
			go.name = prefabName;
			item = go.GetComponent<BMRecycler>();
			pool.Add(item);
		}

		item.transform.SetParent(parent, false);
		item.State = RECYCLE_STATE.OCCUPIED;
		item.gameObject.SetActive(true);
		return item.GetComponent<T>();
	}

	/** releases it and deactivates it where it is */
	public static void Abandon(GameObject go)
	{
		BMRecycler item = go.GetComponent<BMRecycler>();
		item.Release();
		item.State = RECYCLE_STATE.ABANDONED;
		go.SetActive(false);
	}

	public static List<GameObject> GetUsingItems(string prefabName)
	{
		return Pool(prefabName).FindAll(r => r.State == RECYCLE_STATE.OCCUPIED).ConvertAll(r => r.gameObject);
	}

	public static List<T> GetUsingItems<T>() where T : Component
	{
		var items = new List<T>();
		foreach (string name in new List<string>(pools.Keys))
		{
			foreach (BMRecycler r in Pool(name))
			{
				T c = r.GetComponent<T>();
				if (r.State == RECYCLE_STATE.OCCUPIED && c != null)
					items.Add(c);
			}
		}
		return items;
	}
}

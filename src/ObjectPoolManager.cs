using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Named pools of prefabs. Acquire hands back a free (inactive) instance of the pool or a new
/// one made from its prefab; Release deactivates an instance and keeps it for reuse under the
/// pool manager. Instances carry the pool's name, so they can be found by it.
/// </summary>
public class ObjectPoolManager : MonoBehaviour
{
    [Serializable]
    public class Pool
    {
        public string Name;
        public GameObject Prefab;
    }

    public static ObjectPoolManager Instance;

    public List<Pool> Pools = new List<Pool>();

    private Dictionary<string, List<GameObject>> Instances = new Dictionary<string, List<GameObject>>();

    public ObjectPoolManager()
    {
        Instance = this;
    }

    public GameObject Acquire(string _name)
    {
        GameObject go = Take(_name);
        go.SetActive(true);

        return go;
    }

    public GameObject Acquire(string _name, Vector3 _position, Quaternion _rotation)
    {
        GameObject go = Take(_name);

        // Placed before it is enabled, so its OnEnable already sees the new position.
        go.transform.position = _position;
        go.transform.rotation = _rotation;
        go.SetActive(true);

        return go;
    }

    public void Release(GameObject _go)
    {
        _go.SetActive(false);
        _go.transform.parent = transform;

        List<GameObject> list = GetList(_go.name);
        if (!list.Contains(_go))
        {
            list.Add(_go);
        }
    }

    /// <summary>
    /// A free instance of the pool, still inactive.
    /// </summary>
    private GameObject Take(string _name)
    {
        List<GameObject> list = GetList(_name);

        for (int i = 0; i < list.Count; i++)
        {
            if (!list[i].activeSelf)
            {
                return list[i];
            }
        }

        Pool pool = Pools.Find(t => t.Name == _name);

        bool prefab_active = pool.Prefab.activeSelf;
        pool.Prefab.SetActive(false);
        GameObject go = Instantiate(pool.Prefab);
        pool.Prefab.SetActive(prefab_active);

        go.name = _name;
        list.Add(go);

        return go;
    }

    private List<GameObject> GetList(string _name)
    {
        List<GameObject> list;
        if (!Instances.TryGetValue(_name, out list))
        {
            list = new List<GameObject>();
            Instances[_name] = list;
        }

        return list;
    }
}

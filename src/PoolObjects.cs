using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Copies of prefabs made in advance and handed out again: an inactive copy is free. Users give a
/// copy back by deactivating it.
/// </summary>
public class PoolObjects : MonoBehaviour {

    public static PoolObjects instance;

    public PoolSettings settings;

    private readonly Dictionary<string, List<GameObject>> objects = new Dictionary<string, List<GameObject>>();

    void Awake() {
        instance = this;
        foreach (Pool pool in settings.pools) {
            objects[pool.name] = new List<GameObject>();
            for (int i = 0; i < pool.size; i++) {
                MakeObject(pool);
            }
        }
    }

    private GameObject MakeObject(Pool pool) {
        GameObject copy = Instantiate(pool.prefab);
        copy.SetActive(false);
        copy.transform.SetParent(transform, false);
        objects[pool.name].Add(copy);
        return copy;
    }

    /// <summary>
    /// A free copy from the pool of that name, made active and last among its parent's children, as a new
    /// copy would be; the pool grows when every copy is in use.
    /// </summary>
    public GameObject GetObject(string name) {
        GameObject free = objects[name].Find(copy => !copy.activeSelf);
        if (free == null) {
            free = MakeObject(settings.pools.Find(pool => pool.name == name));
        }
        free.transform.SetAsLastSibling();
        free.SetActive(true);
        return free;
    }
}

/*
 * Loads prefabs from Resources by path, caches them, and hands out instances of them. It does this
 * through one component that is added to the Dont_Destory_Root object on first access.
 */
using System.Collections.Generic;
using UnityEngine;

public class Prefab_Manager : MonoBehaviour
{
    private Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();
    private static Prefab_Manager instance;

    public static Prefab_Manager Ins()
    {
        if (instance == null)
        {
            // GameObject.Find returns null when no object has that name, so the first call throws
            // unless Dont_Destory_Root exists in the scene.
            instance = GameObject.Find("Dont_Destory_Root").AddComponent<Prefab_Manager>();
            instance.init();
        }
        return instance;
    }

    private bool is_inited;
    private void init()
    {
        if (is_inited)
            return;

        is_inited = true;
    }

    public GameObject get_prefab(string path)
    {
        if (!prefabs.ContainsKey(path))
        {
            // A path that fails to load is cached as null, so later calls return null at once
            // without loading again.
            prefabs.Add(path, Resources.Load(path) as GameObject);
        }
        return prefabs[path];
    }

    public GameObject get_inited_obj(string path)
    {
        return Instantiate(get_prefab(path));
    }
}

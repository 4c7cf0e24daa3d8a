using ObmeLor.Common;
using UnityEngine;

/// <summary>
/// A prefab under Resources, loaded when it is first asked for. With shouldCache the loaded prefab
/// is kept for later calls; without, every call loads it again.
/// </summary>
public class ResourcesPrefab
{
    private readonly string _prefabPath;
    private readonly bool _shouldCache;
    private GameObject _prefab;

    public ResourcesPrefab(string prefabPath, bool shouldCache = false)
    {
        _prefabPath = prefabPath;
        _shouldCache = shouldCache;
    }

    public GameObject Prefab
    {
        get
        {
            if (_prefab != null)
            {
                return _prefab;
            }

            GameObject prefab = Resources.Load(_prefabPath) as GameObject;
            if (prefab == null)
            {
                Logger.Error("Prefab not found in Resources: " + _prefabPath);
            }
            else if (_shouldCache)
            {
                _prefab = prefab;
            }
            return prefab;
        }
    }
}

using UnityEngine;

/// <summary>
/// Stored as an int, 1 for true and 0 for false.
/// </summary>
public class PersistentBool : PersistentValue<bool>
{
    public PersistentBool(string key, bool defaultValue) : base(key, defaultValue) { }

    protected override bool Load() { return PlayerPrefs.GetInt(_key, _defaultValue ? 1 : 0) != 0; }

    protected override void Store(bool value) { PlayerPrefs.SetInt(_key, value ? 1 : 0); }
}

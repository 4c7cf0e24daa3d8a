/*
 * Keeps an int setting in PlayerPrefs under its key.
 */
using UnityEngine;

public class PersistentInteger : PersistentValue<int>
{
    public PersistentInteger(string key, int defaultValue) : base(key, defaultValue) { }

    /// <summary>
    /// Unset keys give the default value.
    /// </summary>
    protected override int Load() { return PlayerPrefs.GetInt(_key, _defaultValue); }

    protected override void Store(int value) { PlayerPrefs.SetInt(_key, value); }
}

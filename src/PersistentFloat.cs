/*
 * Keeps a float setting in PlayerPrefs, such as PurchaseTracker's running purchase total.
 */
using UnityEngine;

public class PersistentFloat : PersistentValue<float>
{
    public PersistentFloat(string key, float defaultValue) : base(key, defaultValue) { }

    /// <summary>
    /// Unset keys give the default.
    /// </summary>
    protected override float Load() { return PlayerPrefs.GetFloat(_key, _defaultValue); }

    protected override void Store(float value) { PlayerPrefs.SetFloat(_key, value); }
}

/*
 * Shows short-lived full-screen splatter overlays for blood, barf and heal. A lazily created
 * singleton loads the splatter prefabs once in its constructor, grouped by effect type, plus a
 * separate set of directional blood prefabs. The show methods pick a random prefab, create it
 * across the whole screen, fade it from the given opacity, and record it in the active list so
 * that ClearSplatterEffects can remove any still on screen.
 */
using System.Collections.Generic;
using UnityEngine;
using ObmeLorEngine.Core;

public class EffectsManager
{
    private const string PATH_TO_BLOOD_SPLATTERS = "Blood";
    private const string PATH_TO_BARF_SPLATTERS = "Barf";
    private const string PATH_TO_HEAL_SPLATTERS = "Heal";
    private const string PATH_TO_DIRECTION = "/Direction";

    /// <summary>
    /// Directional prefabs come one per side for each variant, so dividing the loaded count by this
    /// value gives the number of variants.
    /// </summary>
    private const int NUMBER_OF_SIDES = 4;

    private static EffectsManager _instance;

    private Dictionary<Enums.SplatterEffectType, List<Object>> _splatterEffectObjects;
    private Dictionary<Enums.SplatterEffectType, List<Object>> _directionalSplatterEffectObjects;

    private List<GameObject> _activeSplatters;

    private EffectsManager()
    {
        _activeSplatters = new List<GameObject>();

        InitializeSplatters();
    }

    public static EffectsManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new EffectsManager();
            }
            return _instance;
        }
    }

    #region Splatters
    public void ShowSplatterEffect(Enums.SplatterEffectType splatterType, float startOpacity, float duration)
    {
        if (splatterType == Enums.SplatterEffectType.None)
        {
            return;
        }

        // The Count check keeps Random.Range from running on an empty folder; an empty or unknown
        // type only logs a warning.
        if (_splatterEffectObjects.ContainsKey(splatterType) && _splatterEffectObjects[splatterType].Count > 0)
        {
            // Cleanup
            _activeSplatters.RemoveAll(delegate (GameObject obj) { return obj == null; });

            // Random.Range with int bounds excludes the upper bound, so the index always falls
            // inside the list.
            var randomSplatter = Random.Range(0, _splatterEffectObjects[splatterType].Count);
            var splatterEffect = _splatterEffectObjects[splatterType][randomSplatter];
            SpawnSplatterEffect(splatterEffect, startOpacity, duration);
        }
        else
        {
            Logger.Warning("No splatter effect loaded for type: " + splatterType);
        }
    }

    public void ShowDirectionalSplatterEffect(Enums.SplatterEffectType splatterType, float startOpacity, float duration, string direction)
    {
        if (splatterType == Enums.SplatterEffectType.None)
        {
            return;
        }

        // Only Blood has a directional set, so other types do nothing here and log nothing.
        if (_directionalSplatterEffectObjects.ContainsKey(splatterType))
        {
            // Example: 12 loaded prefabs give 3 variants and a random index of 0, 1 or 2; with 3
            // prefabs the result is 0, and nothing is shown.
            var listLength = _directionalSplatterEffectObjects[splatterType].Count / NUMBER_OF_SIDES;

            if (listLength >= 1)
            {
                var random = Random.Range(0, listLength);

                foreach (var splatterObject in _directionalSplatterEffectObjects[splatterType])
                {
                    if (splatterObject == null)
                    {
                        continue;
                    }

                    var splitName = splatterObject.name.Split(random.ToString(), '`');

                    // A prefab qualifies only when splitting its name gives exactly two parts and
                    // the second equals direction. The first match is spawned; if none match,
                    // nothing appears and nothing is logged.
                    if (splitName.Length == 2 && splitName[1] == direction)
                    {
                        SpawnSplatterEffect(splatterObject, startOpacity, duration);
                        break;
                    }
                }
            }
        }
    }

    public void ClearSplatterEffects()
    {
        // Unity reports destroyed objects as equal to null, so splatters already gone after their
        // fade are dropped before the rest are destroyed.
        _activeSplatters.RemoveAll(delegate (GameObject obj) { return obj == null; });
        foreach (var splatter in _activeSplatters)
        {
            GameObjectManager.Instance.DestroyGameObject(splatter, false);
        }
        _activeSplatters.Clear();
    }

    private void SpawnSplatterEffect(Object splatterEffect, float startOpacity, float duration)
    {
        // The rectangle uses the screen size at spawn time, so the overlay covers the whole
        // screen; each prefab needs a GUITexture component for this to work.
        var rect = new Rect(0, 0, Screen.width, Screen.height);
        var splatter = (GameObject)GameObject.Instantiate(splatterEffect);
        splatter.GetComponent<GUITexture>().pixelInset = rect;
        splatter.transform.position = Vector3.zero;

        _activeSplatters.Add(splatter);

        iTween.FadeFrom(splatter, startOpacity, duration);
        GameObjectManager.Instance.DestroyGameObject(splatter, duration);
    }

    private void InitializeSplatters()
    {
        _splatterEffectObjects = new Dictionary<Enums.SplatterEffectType, List<Object>>();

        _splatterEffectObjects.Add(Enums.SplatterEffectType.Blood, new List<Object>(ObmeLorResources.Instance.LoadAll("Splatters/" + PATH_TO_BLOOD_SPLATTERS, typeof(GameObject))));
        _splatterEffectObjects.Add(Enums.SplatterEffectType.Barf, new List<Object>(ObmeLorResources.Instance.LoadAll("Splatters/" + PATH_TO_BARF_SPLATTERS, typeof(GameObject))));
        _splatterEffectObjects.Add(Enums.SplatterEffectType.Heal, new List<Object>(ObmeLorResources.Instance.LoadAll("Splatters/" + PATH_TO_HEAL_SPLATTERS, typeof(GameObject))));

        _directionalSplatterEffectObjects = new Dictionary<Enums.SplatterEffectType, List<Object>>();

        _directionalSplatterEffectObjects.Add(Enums.SplatterEffectType.Blood, new List<Object>(ObmeLorResources.Instance.LoadAll("Splatters/" + PATH_TO_BLOOD_SPLATTERS + PATH_TO_DIRECTION, typeof(GameObject))));
    }
    #endregion
}

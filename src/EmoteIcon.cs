/*
 * Shows one emote icon at a time from a serialized list and hides it again after _secondsVisible
 * seconds. A value of zero or less keeps the icon shown until HideIcon is called. The
 * type-to-object lookup is built in Start, and the first entry wins for a duplicated type.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class EmoteIcon : MonoBehaviour
{
    [SerializeField]
    private List<Icon> _icons;
    private Dictionary<Enums.EmoteIcons, GameObject> _iconsDictionary;

    [SerializeField]
    private float _secondsVisible = 6f;

    private void Awake()
    {
        _iconsDictionary = new Dictionary<Enums.EmoteIcons, GameObject>();
    }

    private void Start()
    {
        foreach (var icon in _icons)
        {
            if (!_iconsDictionary.ContainsKey(icon.EmoteIconType))
            {
                _iconsDictionary.Add(icon.EmoteIconType, icon.IconGameObject);
            }
        }
    }

    private IEnumerator ShowAndHideEmoteIcon(Enums.EmoteIcons emoteIconType)
    {
        // Each icon is active only if its type matches, so showing one emote hides the previous
        // one. A type with no entry hides them all.
        foreach(var icon in _iconsDictionary.Keys)
        {
            _iconsDictionary[icon].TrySetActive(icon == emoteIconType, true);
        }

        if (_secondsVisible > 0)
        {
            yield return new WaitForSeconds(_secondsVisible);
            HideIcon();
        }
    }

    public void HideIcon()
    {
        foreach (var icon in _iconsDictionary.Values)
        {
            icon.TrySetActive(false);
        }
    }

    public void ShowIcon(Enums.EmoteIcons emoteIconType)
    {
        StartCoroutine(ShowAndHideEmoteIcon(emoteIconType));
    }

    [Serializable]
    private class Icon
    {
        [SerializeField]
        public Enums.EmoteIcons EmoteIconType;
        [SerializeField]
        public GameObject IconGameObject;
    }
}

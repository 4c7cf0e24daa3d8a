/*
 * Downloads textures from URLs on a lazily created singleton component, since coroutines need a
 * MonoBehaviour to run on. A single URL reports its texture, or null on error, to a callback. A
 * list is downloaded one URL at a time and reported once, as a dictionary of the successful
 * downloads keyed by URL.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using ObmeLor;
using UnityEngine;

public class WwwTextureManager : MonoBehaviour
{
    #region Instance

    private static WwwTextureManager _instance;

    public static WwwTextureManager Instance
    {
        get
        {
            if (_instance == null)
            {
                // The first access creates a new GameObject hosting the component, and later
                // accesses reuse it while it exists.
                GameObject singleton = new GameObject("WwwTextureManager");
                _instance = singleton.AddComponent<WwwTextureManager>();
            }

            return _instance;
        }
    }

    #endregion

    #region Public Methods 

    public void DownloadTexture(string url, Action<Texture2D> callback)
    {
        StartCoroutine(DownloadTextureRoutine(url, callback));
    }

    public void DownloadTexture(List<string> urls, Action<Dictionary<string, Texture2D>> callback)
    {
        StartCoroutine(DownloadTextureRoutine(urls, callback));
    }

    #endregion

    #region Private Methods

    private IEnumerator DownloadTextureRoutine(string url, Action<Texture2D> callback)
    {
        using (var textureWww = new WWW(url))
        {
            yield return textureWww;

            if (!string.IsNullOrEmpty(textureWww.error))
            {
                Logger.Warning("WwwTextureManager: recieved www error: " + textureWww.error);
                callback(null);
                yield break;
            }

            callback(textureWww.texture);
        }
    }

    private IEnumerator DownloadTextureRoutine(List<string> urls, Action<Dictionary<string, Texture2D>> callback)
    {
        var textures = new Dictionary<string, Texture2D>();

        foreach (string url in urls)
        {
            // Each download is awaited before the next starts, and failed URLs are left out. URLs
            // must be distinct, because a URL listed twice would make Add throw on its second
            // success.
            yield return StartCoroutine(DownloadTextureRoutine(url, (obj) =>
            {
                if (obj != null)
                {
                    textures.Add(url, obj);
                }
            }));
        }

        callback(textures);
    }

    #endregion
}

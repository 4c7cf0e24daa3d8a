/*
 * Loads one patch's asset bundle through Unity's WWW cache-or-download and serves assets from it.
 * The constructor starts LoadBundle on the resource coroutine runner; on success that routine
 * stores the bundle, registers it with ObmeLorResources and sets IsDone. The synchronous Load
 * overloads use whichever bundle is already loaded. LoadAsync starts a routine that gets the
 * bundle through a shared handle, downloading it again if the first load failed, and then loads
 * the asset asynchronously. A claim counter rises for each load in progress and falls when that
 * load finishes.
 */
using UnityEngine;

public class AssetBundleManager
{
    private const string COMPATIBLE_STRING = "compatible";
    
    private ObmeLorPatch _patch;
    private AssetBundle _bundle;
    private DefaultResourceHandle<AssetBundle> _bundleHandle; 

    private WWW _www;
    private bool _activeDispose = false;
    /// <summary>
    /// Counts loads in progress. Synchronous loads hold a claim only for the duration of the call,
    /// while asynchronous loads hold one from the LoadAsync call until their routine ends, whether
    /// it succeeds or fails.
    /// </summary>
    private int _bundleClaims = 0;

    public AssetBundleManager( ObmeLorPatch patch )
    {
        _patch = patch;
        IsDone = false;
        ObmeLorResources.Instance.RunResourceCoroutine(LoadBundle());
    }

    public bool HasBundle
    {
        get
        {
            return _bundle != null;
        }
    }

    public bool IsDone
    {
        get; private set;
    }

    public float Progress
    {
        // Reports the constructor's download. After a successful load _www is cleared, so Progress
        // then reads 0 and Error reads null.
        get
        {
            if (_www != null)
                return _www.progress;
            return 0f;
        }
    }

    public string Error
    {
        get
        {
            if (_www != null)
                return _www.error;
            return null;
        }
    }

    [System.Obsolete("Now being done in the constructor")]
	public void PreLoadBundle()
	{
	}

    private System.Collections.IEnumerator LoadBundle()
    {
        _www = WWW.LoadFromCacheOrDownload(_patch.DownloadURL, _patch.Version);
        yield return _www;

        if( !string.IsNullOrEmpty( _www.error ))
        {
            // On error, IsDone stays false and _www is kept, so Error keeps reporting the message.
            // An error that mentions the compatible string marks the patch for download and asks
            // PatchingManager to clear the cache and restart.
            Logger.Error("AssetBundleManager could not load patch into cache: " + _www.error );

            if( _www.error.Contains(COMPATIBLE_STRING))
            {
                _patch.NeedsDownload = true;
                PatchingManager.Instance.ClearCacheRestart();
            }
        
            yield break;
        }

        if( _www.assetBundle != null )
        {
            _bundle = _www.assetBundle;
            ObmeLorResources.Instance.PushAssetBundle(_patch, _bundle, this);
        }
        else
        {
            Logger.Error("asset bundle failed to load");
        }

        IsDone = true;
        _www = null;
    }

    /// <summary>
    /// Does not wait. It returns the constructor's bundle, or the async handle's resource once that
    /// load has finished, and otherwise null, so a synchronous Load made during loading logs an
    /// error and returns null.
    /// </summary>
    private AssetBundle GetBundle()
    {
        if (_bundle == null)
        {
            if (_bundleHandle != null)
            {
                if (_bundleHandle.isDone)
                {
                    _bundle = _bundleHandle.Resource;
                }
            }
            else
            {
                Logger.Error("bundle and bundleHandle is null!");
            }
        }

        return _bundle;
    }

    /// <summary>
    /// Creates the shared handle once, and later callers get the same handle. If the bundle is
    /// already loaded the handle is completed at once; otherwise LoadBundleAsyncRoutine fills it
    /// in.
    /// </summary>
    private DefaultResourceHandle<AssetBundle> GetBundleAsync()
    {
        if (_bundleHandle == null)
        {
            _bundleHandle = new DefaultResourceHandle<AssetBundle>();
            if (_bundle == null)
            {
                _bundleHandle = new DefaultResourceHandle<AssetBundle>();
                ObmeLorResources.Instance.RunResourceCoroutine(LoadBundleAsyncRoutine());
            }
            else
            {
                _bundleHandle.Resource = _bundle;
                _bundleHandle.isDone = true;
            }
        }

        return _bundleHandle;
    }

    private System.Collections.IEnumerator LoadBundleAsyncRoutine()
    {
        _bundleClaims++;

        // Waits for the constructor's load so the same cached bundle is not loaded twice.
        while (_www != null && !IsDone && (!_www.isDone || string.IsNullOrEmpty(_www.error)))
        {
            yield return null;
        }

        if (_bundle == null)
        {
            WWW www = WWW.LoadFromCacheOrDownload(_patch.DownloadURL, _patch.Version);
            yield return www;

            if (string.IsNullOrEmpty(www.error) && www.assetBundle != null)
            {
                _bundle = www.assetBundle;
            }
            else
            {
                Logger.Error("asset bundle failed to load: " + www.error);
            }
            www.Dispose();
        }

        // The handle is marked done even when loading failed, with a null Resource, so the
        // routines waiting on it stop and report the failure.
        _bundleHandle.Resource = _bundle;
        _bundleHandle.isDone = true;

        _bundleClaims--;
    }

    public bool ActiveDispose
    {
        get { return _activeDispose; }
        set {_activeDispose = value;}
    }

    private void AddBundleClaim()
    {
        _bundleClaims++;
    }

    private void ReleaseBundleClaim()
    {
        _bundleClaims--;
    }

    /// <summary>
    /// Each synchronous overload wraps the lookup in a claim, and it returns null with an error log
    /// when no bundle is available yet.
    /// </summary>
    public Object Load( string name )
    {
        AddBundleClaim();
        AssetBundle b = GetBundle();
        Object asset = null;
        if (b != null)
        {
            asset = b.LoadAsset(name);
        }
        else
        {
            Logger.Error("Failed to load bundle asset: " + name); 
        }
        ReleaseBundleClaim();

        return asset;
    }
    
    public Object Load( string name, System.Type type )
    {
        AddBundleClaim();
        AssetBundle b = GetBundle();
        Object asset = null;
        if (b != null)
        {
            asset = b.LoadAsset(name, type);
        }
        else
        {
            Logger.Error("Failed to load bundle asset: " + name); 
        }
        ReleaseBundleClaim();

        return asset;
    }

    public T Load<T>( string name ) where  T : Object
    {
        AddBundleClaim();
        AssetBundle b = GetBundle();
        T asset = null;
        if (b != null)
        {
            asset = (T)b.LoadAsset(name, typeof(T));
        }
        else
        {
            Logger.Error("Failed to load bundle asset: " + name); 
        }
        ReleaseBundleClaim();

        return asset;
    }

    /// <summary>
    /// Returns the handle immediately. Its Request is set only after the shared bundle becomes
    /// available.
    /// </summary>
    public ResourceHandle<Object> LoadAsync( string name, System.Type type )
    {
        AddBundleClaim();

        BundleResourceHandle<Object> handle = new BundleResourceHandle<Object>();

        ObmeLorResources.Instance.RunResourceCoroutine(LoadAsyncRoutine(name, type, handle));
        return handle;
    }

    public ResourceHandle<T> LoadAsync<T>(string name) where T : Object
    {
        AddBundleClaim();
        BundleResourceHandle<T> handle = new BundleResourceHandle<T>();

        ObmeLorResources.Instance.RunResourceCoroutine(LoadAsyncRoutine(name, handle));
        return handle;
    }

    private System.Collections.IEnumerator LoadAsyncRoutine( string name, System.Type type, BundleResourceHandle<Object> handle )
    {
        DefaultResourceHandle<AssetBundle> bundleHandle = GetBundleAsync();

        // Polls every 0.05 seconds until the shared bundle handle is done. A null Resource means
        // the bundle could not be loaded, and the claim is released before the routine stops.
        while (!bundleHandle.isDone)
        {
            // wait for bundle to be loaded
            yield return new WaitForSeconds(0.05f);
        }

        if (bundleHandle.Resource == null)
        {
            Logger.Error("Failed to load bundle asset: " + name);
            ReleaseBundleClaim();
            yield break;
        }

        handle.Request = bundleHandle.Resource.LoadAssetAsync(name, type);

        // Polls the handle every 0.1 seconds, whereas the generic version below yields on the
        // request itself. Both release their claim when done.
        while (!handle.isDone)
        {
            yield return new WaitForSeconds(0.1f);
        }
        ReleaseBundleClaim();
    }

    private System.Collections.IEnumerator LoadAsyncRoutine<T>( string name, BundleResourceHandle<T> handle ) where T : Object
    {
        DefaultResourceHandle<AssetBundle> bundleHandle = GetBundleAsync();

        while (!bundleHandle.isDone)
        {
            // wait for bundle to be loaded
            yield return new WaitForSeconds(0.05f);
        }

        if (bundleHandle.Resource == null)
        {
            Logger.Error("Failed to load bundle asset: " + name);
            ReleaseBundleClaim();
            yield break;
        }

        handle.Request = bundleHandle.Resource.LoadAssetAsync(name, typeof(T));
        yield return handle.Request;
        ReleaseBundleClaim();
    }
}

/*
 * Finds loadable assets by path, preferring asset bundles from downloaded patches and falling back
 * to assets built into the player through Resources. PushAssetBundle registers a bundle under
 * every path listed in its mapping text, and the Load methods look a path up in that map.
 * BeginLoading and FinishLoading switch the disposal flag of every registered bundle manager
 * around a batch of loads.
 */
using UnityEngine;
using System.IO;
using System.Collections;
using System.Collections.Generic;

public class ObmeLorResources : MonoBehaviour {


	private static ObmeLorResources _instance;
	/// <summary>
	/// Created on first use as a persistent GameObject tagged Manager. AddComponent runs Awake at
	/// once, so the collections exist before the instance is returned.
	/// </summary>
	public static ObmeLorResources Instance
	{
		get
		{
			if( _instance == null )
			{
				GameObject go		= new GameObject("ObmeLorResources");
				go.tag				= "Manager";
				_instance 			= go.AddComponent<ObmeLorResources>();
				DontDestroyOnLoad(go);
			}
			return _instance;
		}
	}
	
	public const string PATCH_MAPPING_NAME = "patch mapping";
	
	private List<AssetBundleManager> _assetBundleManagers;
	private Dictionary<string, AssetBundleManager> _assetMap;

	void Awake()
	{
		// Keeps an existing instance, but still builds empty collections for this component.
		if( _instance == null )
			_instance = this;

		_assetBundleManagers 	= new List<AssetBundleManager>();
		_assetMap 				= new Dictionary<string, AssetBundleManager>();
	}
	
	public void DisposeOfBundle()
	{
		if(_assetBundleManagers.Count > 0)
		{
		}
	}
	
	public void RunResourceCoroutine(IEnumerator routine)
	{
		StartCoroutine(routine);
	}
	
	public void PushAssetBundle(ObmeLorPatch patch, AssetBundle bundle, AssetBundleManager bundleManager)
	{
		if(bundle == null)
		{
			Logger.Error("Loaded AssetBundle is null!");
			return;
		}

		TextAsset tAsset = null;

		if(bundle.Contains(PATCH_MAPPING_NAME))
			tAsset = bundle.LoadAsset(PATCH_MAPPING_NAME) as TextAsset;

		// Bundles without a mapping text are ignored entirely. Each line of the mapping is one
		// resource path, and a path that is already mapped is reassigned, so the last pushed
		// bundle wins.
		if(tAsset != null)
		{
			var inputBuffer = tAsset;
			_assetBundleManagers.Add(bundleManager);

			StringReader strReader = new StringReader(inputBuffer.text);
			string line = null;
			
			while((line = strReader.ReadLine()) != null)
			{
				if(_assetMap.ContainsKey(line))
				{
					_assetMap[line] = bundleManager;
				}
				else
				{
					_assetMap.Add(line, bundleManager);
				}
			}
		}
		else
		{
			return;
		}
	}

	public void BeginLoading()
	{
		foreach(AssetBundleManager bundleManager in _assetBundleManagers)
		{
			bundleManager.ActiveDispose = false;
		}
	}

	public Object Load(string resource)
	{
		if (_assetMap.ContainsKey(resource)) {
			AssetBundleManager bundleManager = _assetMap[resource];
			Object obj = bundleManager.Load (resource);
			
			if(obj != null)
			{	
				return obj;
			}
			else
			{
				// A mapped path whose bundle returns null is dropped from the map, so later calls
				// go straight to Resources.
				_assetMap.Remove(resource);
			}
		}

		return Resources.Load (resource);
	}
	
	public T Load<T>(string resource) where T : Object {
		// Check external patch bundles for corresponding resource (fallback to those embedded in APK/IPA/PXL)
		if (_assetMap.ContainsKey (resource)) {
			AssetBundleManager bundleManager = _assetMap[resource];
			T obj = bundleManager.Load<T> (resource);

			if (obj != null) {
				return obj;
			} else {
				_assetMap.Remove(resource);
			}
		}

		return Resources.Load (resource, typeof(T)) as T;

	}
	
	public Object[] LoadAll(string directory)
	{
		return LoadAll(directory, typeof(Object));
	}
	
	public Object[] LoadAll(string directory, System.Type type)
	{
		List<Object> assets = new List<Object>();
		
		foreach(KeyValuePair<string, AssetBundleManager> pair in _assetMap)
		{
			// Paths are matched by prefix, so 'GUI/Icons/Weapons/' picks up every mapped asset
			// under that folder. Resources is consulted only when no bundle asset matched.
			if(pair.Key.StartsWith(directory))
			{
				Object obj = pair.Value.Load(pair.Key);
				if(obj != null && type.IsInstanceOfType(obj))
					assets.Add(obj);
			}
		}
		
		if(assets.Count <= 0)
		{
			assets = new List<Object>(Resources.LoadAll (directory, type));
		}
		
		return assets.ToArray();
	}
	
	public ResourceHandle<Object> LoadAsync(string resource)
	{
		if(_assetMap.ContainsKey(resource))
		{
			AssetBundleManager bundleManager = _assetMap[resource];
			return bundleManager.LoadAsync<Object>(resource);
		}
		
		// Unmapped paths load synchronously and come back in a handle that already reports done
		// with progress 1.
		Logger.Warning ("No AssetBundle found, instead loading from Resources!");
		Object obj = Resources.Load(resource, typeof(Object));
		return new DefaultResourceHandle<Object>() { isDone = true, Resource = obj };
	}
	
	public ResourceHandle<T> LoadAsync<T>(string resource) where T : Object
	{
		if(_assetMap.ContainsKey(resource))
		{
			AssetBundleManager bundleManager = _assetMap[resource];
			return bundleManager.LoadAsync<T>(resource);
		}
		
		Logger.Warning ("No AssetBundle found, instead loading from Resources!");
		T obj = (T) Resources.Load(resource, typeof(T));
		return new DefaultResourceHandle<T>() { isDone = true, Resource = obj };
	}
	
	public void FinishLoading()
	{
		foreach(AssetBundleManager bundleManager in _assetBundleManagers)
		{
			bundleManager.ActiveDispose = true;
		}
	}
}

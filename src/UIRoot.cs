using UnityEngine;
using Logger = ObmeLor.Common.Logger;

/// <summary>
/// Class for loading any runtime UI element in the app.
/// </summary>
public static class UIRoot
{
	private static Transform _uiRoot;
	private static Transform _mainCanvas;
	private static Transform _popupCanvas;

	private static ResourcesPrefab _uiRootPrefab = new ResourcesPrefab(prefabPath:"GUI/UIRoot", shouldCache:true);

	/// <summary>
	/// The main canvas for the app.
	/// </summary>
	public static Transform MainCanvas
	{
		get
		{
			// Resolved lazily on first access. Unity's null check also treats a destroyed canvas
			// as null, so after a scene change the lookup runs again.
			if (_mainCanvas == null)	CacheCanvases();
			return _mainCanvas;
		}
	}

	/// <summary>
	/// The popup canvas for the app.
	/// </summary>
	public static Transform PopupCanvas
	{
		get
		{
			if (_popupCanvas == null)	CacheCanvases();
			return _popupCanvas;
		}
	}

	private static void CacheCanvases()
	{
		// A scene object tagged "UIRoot" is used if one exists. The prefab is only instantiated
		// when none is found.
		if (_uiRoot == null)
		{
			GameObject gameObj = GameObject.FindGameObjectWithTag("UIRoot");
			if (gameObj == null)
			{
				_uiRoot = InstantiatedUIRoot();
			}
			else
				_uiRoot = gameObj.transform;
		}
		_mainCanvas     = _uiRoot.TryGetChildOf("MainCanvas");
		_popupCanvas    = _uiRoot.TryGetChildOf("PopupCanvas");
	}

	/// <summary>
	/// Instantiated our UIRoot.
	/// </summary>
	/// <returns>The UITransform.</returns>
	private static Transform InstantiatedUIRoot()
	{
		var uiRootPrefab = GameObject.Instantiate(_uiRootPrefab.Prefab) as GameObject;
		return uiRootPrefab.transform;
	}
}

using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// <si>
/// This singleton class is instantiated when a projectile hits a given surface. The class then creates a decal
/// which is placed at the collision point. A decal is instantiated at varying sizes, possesses a slight random rotation
/// and is oriented to the normal of the collision surface.
/// </si>
/// </summary>
public class DecalFactory : MonoBehaviour {
	private static DecalFactory _instance;
	
	private static readonly string DECAL_RESOURCE_DIRECTORY = "Decals";
	private static readonly string DECAL_NOT_FOUND_ERROR_MESSAGE = "Decal: {0} not found.";
	
	[SerializeField] private float _decalPersistenceLength = 50.0f;
	[SerializeField] private float _decalLimit = 25.0f;
	
	private Dictionary<string, GameObject> _decals = new Dictionary<string, GameObject>();
	private LinkedList<GameObject> _activeDecals = new LinkedList<GameObject>();

	public float DecalPersistenceLength {
		get{ return _decalPersistenceLength; }
		private set{ _decalPersistenceLength = value; }
	}
	
	public float DecalLimit {
		get{ return _decalLimit; }
		private set{ _decalLimit = value; }
	}
		
	/// <summary>
	/// Creates a host object on first use when none exists. That component's Awake then registers
	/// itself and loads the decals.
	/// </summary>
	public static DecalFactory Instance {
		get {
			if (_instance == null) {
				var go = new GameObject("DecalFactory");
				_instance = go.AddComponent<DecalFactory>();
			}
			
			return _instance;
		}
	}

	private void Awake () {
		// The most recent Awake wins the instance.
		_instance = this;

		Logger.Warning ("Need to add a load all method to the ObmeLorResources.");
		var decals = ObmeLorResources.Instance.LoadAll(DECAL_RESOURCE_DIRECTORY);
		foreach (var decal in decals) {
			// Add throws on a duplicate name, so decal resources need unique names. Each loaded
			// asset is cast to GameObject.
			_decals.Add (decal.name, (GameObject)decal);
		}
	}
	
	public GameObject CreateDecal(string prefabName, Vector3 position, Quaternion rotation) {
		GameObject decal = null;
		if(_decals.ContainsKey(prefabName)) {
			decal = Instantiate(_decals[prefabName], position, rotation) as GameObject;
			AddToActiveDecals(decal);
			
			StartCoroutine(StartDecalTimer(decal));
		} else {
			Logger.Debug (string.Format(DECAL_NOT_FOUND_ERROR_MESSAGE, prefabName));
		}
		
		// Null when the name is unknown.
		return decal;
	}
	
	private void AddToActiveDecals (GameObject decal) {
		// Remove the last decal off of the list
		if (_activeDecals.Count > _decalLimit) {
			var decalToDestroy = _activeDecals.Last.Value;
			_activeDecals.RemoveLast();
			Destroy(decalToDestroy);
		}
		
		_activeDecals.AddFirst(decal);
	}
	
	private IEnumerator StartDecalTimer(GameObject decal) {
		yield return new WaitForSeconds(_decalPersistenceLength);
		DecalTimedOut(decal);
	}
	
	private void DecalTimedOut(GameObject decal) {
		// Remove finds nothing when the decal was already evicted by the limit.
		_activeDecals.Remove (decal);
		
        Destroy (decal);
    }
}

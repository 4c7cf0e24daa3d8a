/*
 * Instantiates the prefab at start when enabled, or on each SpawnPrefab call, adding another
 * instance every time.
 */
using UnityEngine;

/// <summary>
/// SI: Instantiates a given GameObject.
/// </summary>
public class SpawnGameObject : MonoBehaviour {
	[SerializeField]	private GameObject	_prefab;
	[SerializeField]	private Transform	_parent;
	[SerializeField]	private bool		_spawnOnStart;
	
	private void Start() {
		if(_spawnOnStart)
			SpawnPrefab();
	}
	
	private void SpawnPrefab() {
		if(_prefab != null) {
			// With a parent, the copy takes the parent's position and rotation and is reparented
			// to it. Otherwise it uses this object's position with no rotation.
			if(_parent != null) {
				GameObject prefab = Instantiate(_prefab, _parent.transform.position, _parent.transform.rotation) as GameObject;
				prefab.transform.parent = _parent;
			} else 
				Instantiate(_prefab, this.transform.position, Quaternion.identity);
		}
	}
	
	private void EnableLocally() {
		SpawnPrefab();
	}
}

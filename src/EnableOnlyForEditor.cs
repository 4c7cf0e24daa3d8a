/*
 * Deactivates its own GameObject in Awake, so the object is hidden as soon as it loads.
 */
using UnityEngine;

public class EnableOnlyForEditor : MonoBehaviour {

	void Awake () 
	{
		this.gameObject.SetActive(false);
	}
	
}

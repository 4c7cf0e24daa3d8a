/*
 * Destroys its own game object, and so the menu, when LoggedIn runs.
 */
using UnityEngine;

public class DestroyMenuOnLogin : MonoBehaviour 
{
	private void LoggedIn()
	{
		Destroy(gameObject);
	}
}

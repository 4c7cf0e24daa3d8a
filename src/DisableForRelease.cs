/*
 * Deactivates its own GameObject as soon as it wakes.
 */
using UnityEngine;

public class DisableForRelease : MonoBehaviour
{
	private void Awake()
	{
		gameObject.TrySetActive(false);
	}
}

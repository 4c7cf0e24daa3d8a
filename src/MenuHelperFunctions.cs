/*
 * Helpers that parent an object under a grid at zero offset and unit scale, and that hide and
 * destroy a grid's children.
 */
using UnityEngine;

public static class MenuHelperFunctions
{
	#region Methods
	public static void AssignObjectToGrid(Transform toBeChild, Transform toBeParent)
	{
		toBeChild.parent = toBeParent;
		toBeChild.localPosition = Vector3.zero;
		toBeChild.localScale = Vector3.one;
	}
	
	public static void RemoveGridChildren(Transform grid)
	{
		// Destroy takes effect later in the frame, so childCount stays fixed and the loop reaches
		// each child.
		for(int i = 0; i < grid.childCount; ++i)
		{
			GameObject child = grid.GetChild(i).gameObject;
			child.SetActive(false);
			UnityEngine.Object.Destroy(child);
		}
	}
	#endregion
}

/*
 * Turns GameObjects on or off as a highlight: Highlight sets each target to its configured
 * IsActive value and Unhighlight sets it to the opposite value.
 */
using UnityEngine;

public class ToggleGameObjectsActiveHighlightAction : HighlightAction
{
	[SerializeField] GameObjectActiveStatePair[] _setGOsActiveState;

	#region Overrides of HighlightAction

	public override void Highlight()
	{
		ToggleGameObjectsActiveState(true);
	}

	public override void Unhighlight()
	{
		ToggleGameObjectsActiveState(false);
	}

	#endregion

	void ToggleGameObjectsActiveState(bool shouldHighlight)
	{
		for (int i = 0; i < _setGOsActiveState.Length; i++)
		{
			// An entry with IsActive false is hidden while highlighted and shown otherwise.
			_setGOsActiveState[i].TargetGameObject.TrySetActive(shouldHighlight ? _setGOsActiveState[i].IsActive : !_setGOsActiveState[i].IsActive);
		}
	}
}

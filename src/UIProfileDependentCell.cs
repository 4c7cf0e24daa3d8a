/*
 * Highlightable cell that passes a BaseProfile to each configured handler, in array order, when
 * HandleBaseProfile is called.
 */
using UnityEngine;

public class UIProfileDependentCell : UIHighlightableCellButton
{
	[SerializeField] BaseProfileHandler[] _profileHandlers;

	#region Setup
	public void HandleBaseProfile(BaseProfile profile)
	{
		for (int i = 0; i < _profileHandlers.Length; i++)
		{
			_profileHandlers[i].HandleBaseProfile(profile);
		}
	}
	#endregion
}

/*
 * Serializable list of highlight actions for one state; Highlight runs each action's Highlight in
 * array order, and nothing here undoes them.
 */
using System;
using UnityEngine;

[Serializable]
public class MultiStateHighlightActions 
{
	[SerializeField] protected HighlightAction[] _highlightsForState;

	#region Highlight
	public void Highlight()
	{
		for (int i = 0; i < _highlightsForState.Length; i++)
		{
			_highlightsForState[i].Highlight();
		}
	}
	#endregion
}

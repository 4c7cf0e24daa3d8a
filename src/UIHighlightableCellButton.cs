/*
 * Clickable cell with a list of highlight actions; HighlightCell and UnHighlightCell run every
 * action's Highlight or Unhighlight in array order.
 */
using UnityEngine;

public class UIHighlightableCellButton : UICellButton
{
	[SerializeField] HighlightAction[] _highlightActions;
	
	public void HighlightCell()
	{
		for (int i = 0; i < _highlightActions.Length; i++)
		{
			_highlightActions[i].Highlight();
		}
	}
 
	public void UnHighlightCell()
	{
		for (int i = 0; i < _highlightActions.Length; i++)
		{
			_highlightActions[i].Unhighlight();
		}
	}
}

using UnityEngine;

public class UIMultiStateSelectableCell : UICellButton
{
	/// <summary>
	/// States for ChangeState, as indices into _highlightActions; the default state 0 is not
	/// selected.
	/// </summary>
	public enum MenuState
	{
		NotSelected,
		Selected
	}

	[SerializeField] protected int _numberOfStates;
	[SerializeField] protected MultiStateHighlightActions[] _highlightActions;
	[SerializeField] string[] _stateDescriptions;

	int _currentState;

	/// <summary>
	/// updatedState must be a valid index into _highlightActions. Earlier state effects are not
	/// undone first.
	/// </summary>
	public void ChangeState(int updatedState)
	{
		_currentState = updatedState;
		_highlightActions[_currentState].Highlight();
	}
}

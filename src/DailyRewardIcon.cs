/*
 * Shows one day's reward in one of three states by switching on the matching child object. For
 * known and past days it also loads the reward icon from a resources path built from the icon
 * name. The icon name and quantity are stored so the state can be changed later without passing
 * them again.
 */
using UnityEngine;

public class DailyRewardIcon : MonoBehaviour 
{
	[SerializeField]
	GameObject _knownState;
	[SerializeField]
	GameObject _pastState;
	[SerializeField]
	GameObject _unknownState;

	[SerializeField]
	private UIIcon _rewardIcon;

	private string _iconName;
	private string _quantity;

	public enum DailyRewardIconState
	{
		KnownState,
		PastState,
		UnknownState
	}

	/// <summary>
	/// All three state objects are switched off first, so only the one chosen below stays active.
	/// </summary>
	public void SetState(DailyRewardIconState state, string iconName, string quantity)
	{
		_knownState.TrySetActive(false);
		_pastState.TrySetActive(false);
		_unknownState.TrySetActive(false);

		_iconName = iconName;
		_quantity = quantity;

		switch(state)
		{
		case DailyRewardIconState.KnownState:
			_knownState.TrySetActive(true);
			if(_rewardIcon != null)
				_rewardIcon.CreateIcon("GUI/Icons/RewardIcons/" + iconName, 1);
			break;
		case DailyRewardIconState.PastState:
			_pastState.TrySetActive(true);
			if(_rewardIcon != null)
				_rewardIcon.CreateIcon("GUI/Icons/RewardIcons/" + iconName, 1);
			break;
		case DailyRewardIconState.UnknownState:
			_unknownState.TrySetActive(true);
			break;
		}
	}

	/// <summary>
	/// Reuses the icon name and quantity stored by the last three-argument call; before any such
	/// call both are null.
	/// </summary>
	public void SetState(DailyRewardIconState state)
	{
		SetState(state, _iconName, _quantity);
	}
}

using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIMainMenuHideable : UIBaseComponentController
{
	/// <summary>
	/// Whether we default to hiding when a menu state is unspecificed in the custom lists
	/// </summary>
	[SerializeField]
	private bool _shouldDefaultToHide;
	/// <summary>
	/// List of states that hide us, which supercede any state in _showDuringThese
	/// </summary>
	[SerializeField]
	private List<Enums.MainMenuState> _hideDuringThese;
	/// <summary>
	/// Whether we default to show when a menu state is unspecificed in the custom lists
	/// </summary>
	[SerializeField]
	private bool _shouldDefaultToShow;
	/// <summary>
	/// List of states that show us
	/// </summary>
	[SerializeField]
	private List<Enums.MainMenuState> _showDuringThese;

	/// <summary>
	/// Subscribed in Awake rather than OnEnable, so the panel keeps getting state changes while it
	/// is disabled. OnDestroy removes the handler from the static event.
	/// </summary>
	protected virtual void Awake()
	{
		MainMenuSceneController.MainMenuStateChanged += HandleMainMenuStateChanged;
	}

	protected virtual void HandleMainMenuStateChanged(Enums.MainMenuState updatedState)
	{
		// The hide list is checked first, so a state listed in both lists hides this. If no list
		// matches and neither default is set, visibility stays as it was.
		if (_hideDuringThese.Contains(updatedState))
			HideAndDisableInteractionAndRaycasts();
		else if (_showDuringThese.Contains(updatedState))
			ShowAndEnableInteractionAndRaycasts();
		else if (_shouldDefaultToHide)
			HideAndDisableInteractionAndRaycasts();
		else if (_shouldDefaultToShow)
			ShowAndEnableInteractionAndRaycasts();
	}

	private void OnDestroy()
	{
		MainMenuSceneController.MainMenuStateChanged -= HandleMainMenuStateChanged;
	}
}

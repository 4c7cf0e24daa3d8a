/*
 * Keeps the first UIIAPMenu to wake as a static instance. OpenTab uses it from anywhere to raise
 * OnOpenIAPMenu with the IAP state and to show the requested tab, using the enum's value as the
 * tab index.
 */
using System;
using ObmeLorEngine.Core;
using UnityEngine;
using UnityEngine.UI;

public class UIIAPMenu : UIBaseComponentController {
	public static UIIAPMenu _instance;

	public event Action<Enums.MainMenuState> OnOpenIAPMenu;

	[SerializeField]
	private UITabController _tabController;
	#region Static

	public static void OpenTab(Enums.IAPTab tab) {
		if (_instance != null) {
			if (_instance.OnOpenIAPMenu != null) {
				_instance.OnOpenIAPMenu(Enums.MainMenuState.IAP);
			}

			_instance._tabController.DisplayTabAtIndex((int)tab);
		}
		else {
			Debug.LogWarning("There is no UIIAPMenu in the scene");
		}

		
	}

	#endregion

	private void Awake() {
		// Later instances only log a warning and are not registered.
		if (_instance == null) {
			_instance = this;
		}
		else {
			Debug.LogWarning("There is more than 1 UIIAPMenu in the scene");
		}
	}
}

/*
 * Raises the static LoadoutCategorySelected event whenever any tab in the equip bar is toggled on;
 * the tab index is discarded.
 */
using System;
using UnityEngine;

public class UIEquipMenu : UIBaseComponentController {
	public static event Action LoadoutCategorySelected;

	[SerializeField]
	private UITabController _equipBarTabController;

	private void Awake() {
		_equipBarTabController.TabGroupToggledOn += (int obj) => {
			if (LoadoutCategorySelected != null) {
				LoadoutCategorySelected();
			}
		};
	}
}

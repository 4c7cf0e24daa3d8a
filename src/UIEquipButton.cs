/*
 * Relays clicks on its button as the EquipButtonPressed event, then sends an Equip button event to
 * tracking whether or not anything is listening.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class UIEquipButton : UIBaseComponentController {
	[SerializeField]
	private Button _equipButton;

	public event Action EquipButtonPressed;

	private void Awake() {
		_equipButton.onClick.AddListener(RaiseEquipButtonPressed);
	}

	private void RaiseEquipButtonPressed() {
		if (EquipButtonPressed != null) {
			EquipButtonPressed();
		}

		EventTrackingManager.SendUIButtonEvent("Equip", true);
	}
}

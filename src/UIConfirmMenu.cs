/*
 * Builds modal popups from prefabs loaded by name. Each public static entry point picks a prefab
 * and passes the work to CreatePopup. CreatePopup spawns the prefab on the popup canvas and calls
 * one of the two Initialize overloads on its UIConfirmMenu component. Initialize writes the
 * message and button labels, stores the callbacks, and wires each button the prefab has to Accept,
 * Deny or Alternate. A pressed button runs its stored callback, if there is one, and then hides
 * and destroys the popup, so the popup closes after the first answer.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class UIConfirmMenu : UIBaseComponentController {
	/// <summary>
	/// Prefab names that CreatePopup looks up under the GUI/ resource folder.
	/// </summary>
	private const string GENERIC_CONFIRM_PREFAB_NAME = "UI_GenericTwoOptionPopup";
	private const string GENERIC_ERROR_PREFAB_NAME = "UI_GenericErrorPopup";
	private const string GENERIC_INFO_PREFAB_NAME = "UI_GenericInfoPopup";
	private const string GENERIC_CONFIRM_THREE_OPTIONS = "UI_GenericThreeOptionPopup";
	private const string GENERIC_CONFIRM_DECLINE_TEXT = "UI_GenericTwoOptionPopup";

	[SerializeField]
	private Text _messageText;
	[SerializeField]
	private Text _acceptButtonText;
	[SerializeField]
	private Text _denyButtonText;
	[SerializeField]
	private Text _alternateButtonText;

	[SerializeField]
	private Button _acceptButton;
	[SerializeField]
	private Button _denyButton;
	[SerializeField]
	private Button _alternateButton;

	/// <summary>
	/// Callbacks run just before the popup is destroyed; a null callback means its button only
	/// closes the popup.
	/// </summary>
	private Action _accept;
	private Action _deny;
	private Action _alternateAction;

	#region Static
	public static void CreateTwoOptionsPopup(string text, Action accept = null, Action deny = null, string acceptButtonText = "Ok") {
		CreatePopup(text, GENERIC_CONFIRM_PREFAB_NAME, accept, deny, acceptButtonText);
	}

	/// <summary>
	/// No deny callback is passed, so a deny button in the prefab only closes the popup and keeps
	/// the default X label.
	/// </summary>
	public static void CreateErrorPopup(string text, Action accept = null, string acceptButtonText = "Ok") {
		CreatePopup(text, GENERIC_ERROR_PREFAB_NAME, accept, null, acceptButtonText);
	}

	/// <summary>
	/// Every parameter is required. An empty alternate label makes CreatePopup choose the
	/// five-argument Initialize, which drops the alternate callback.
	/// </summary>
	public static void CreateThreeOptionsPopup(
		string text,
		Action accept,
		Action deny,
		string acceptButtonText,
		Action alternate,
		string alternateButtonText
	) {
		CreatePopup(text, GENERIC_CONFIRM_THREE_OPTIONS, accept, deny, acceptButtonText, alternateButtonText: alternateButtonText, alternate: alternate);
	}

	/// <summary>
	/// Returns the spawned object so the caller can keep hold of it or close it itself.
	/// </summary>
	public static GameObject CreateInfoPopup(string text, Action accept = null, string acceptButtonText = "Ok") {
		return CreatePopup(text, GENERIC_INFO_PREFAB_NAME, accept, null, acceptButtonText);
	}

	/// <summary>
	/// The only entry point that sets the deny label.
	/// </summary>
	public static GameObject CreateCustomPopup(string text, Action accept, Action deny, string acceptButtonText, string denyButtonText) {
		return CreatePopup(text, GENERIC_CONFIRM_PREFAB_NAME, accept, deny, acceptButtonText, denyButtonText);
	}

	/// <summary>
	/// Returns null when the prefab fails to load. Otherwise it returns the spawned object, even
	/// when that object has no UIConfirmMenu, in which case nothing is initialised or wired.
	/// </summary>
	private static GameObject CreatePopup(string text, string prefabName, Action accept = null, Action deny = null, string acceptButtonText = "Ok", string denyButtonText = "X", Action alternate = null, string alternateButtonText = "") {
		GameObject prefab = ObmeLorResources.Instance.Load("GUI/" + prefabName) as GameObject;

		if (prefab != null) {
			GameObject popup = UIElementSpawner.CreateElementRenderedOnTop(prefab, UICanvasType.Popup);

			if (popup != null) {
				UIConfirmMenu confirmMenu = popup.GetComponent<UIConfirmMenu>();

				if (confirmMenu != null) {
					// A null or empty alternate label takes the five-argument overload, so
					// _alternateAction stays null and an alternate button only closes the popup.
					if (!string.IsNullOrEmpty(alternateButtonText)) {
						confirmMenu.Initialize(text, accept, deny, acceptButtonText, denyButtonText, alternate, alternateButtonText);
					} else {
						confirmMenu.Initialize(text, accept, deny, acceptButtonText, denyButtonText);
					}
				}
			}

			return popup;
		}

		return null;
	}

	#endregion

	/// <summary>
	/// _messageText is used without a null check, so it must be assigned; the label texts are
	/// optional. _alternateAction is left unchanged.
	/// </summary>
	public void Initialize(string text, Action accept = null, Action deny = null, string acceptButtonText = "Ok", string denyButtonText = "X") {
		_messageText.text = text;

		if (_acceptButtonText != null) {
			_acceptButtonText.text = acceptButtonText;
		}

		if (_denyButtonText != null) {
			_denyButtonText.text = denyButtonText;
		}

		_accept = accept;
		_deny = deny;

		SetupButtons();
	}

	/// <summary>
	/// Listeners are added, not replaced, so this runs once per popup from Initialize. Buttons that
	/// are not assigned are skipped.
	/// </summary>
	private void SetupButtons() {
		if (_acceptButton != null) {
			_acceptButton.onClick.AddListener(Accept);
		}

		if (_denyButton != null) {
			_denyButton.onClick.AddListener(Deny);
		}

		if (_alternateButton != null) {
			_alternateButton.onClick.AddListener(Alternate);
		}
	}

	public void Initialize(string text, Action accept, Action deny, string acceptButtonText, string denyButtonText, Action alternate, string alternateButtonText) {
		_messageText.text = text;

		if (_acceptButtonText != null) {
			_acceptButtonText.text = acceptButtonText;
		}

		if (_denyButtonText != null) {
			_denyButtonText.text = denyButtonText;
		}
	
		if (_alternateButtonText != null) {
			_alternateButtonText.text = alternateButtonText;
		}

		_accept = accept;
		_deny = deny;
		_alternateAction = alternate;

		SetupButtons();
	}

	private void Alternate() {
		if (_alternateAction != null) {
			_alternateAction();
		}

		// Hides the popup right away, because Destroy only removes it after the current frame's
		// updates.
		gameObject.TrySetActive(false);
		Destroy(gameObject);
	}

	private void Accept() {
		if (_accept != null) {
			_accept();
		}

		gameObject.TrySetActive(false);
		Destroy(gameObject);
	}

	private void Deny() {
		if (_deny != null) {
			_deny();
		}

		gameObject.TrySetActive(false);
		Destroy(gameObject);
	}
}

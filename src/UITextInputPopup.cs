/*
 * Reusable popup with a title, a label and one text field. Create spawns it on the popup canvas,
 * sets its texts and decides whether enter closes it. Enter passes the current text to
 * ValueEntered subscribers and closes the popup only when destroyOnAccept was set, so callers can
 * keep it open and show Feedback for another attempt. Cancel notifies ActionCancelled and always
 * closes the popup.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class UITextInputPopup : UIBasePopup
{
	private static ResourcesPrefab _textInputPrefab = new ResourcesPrefab("GUI/UI_TextInputPopup");

	[SerializeField]
	protected InputField _inputField;

	[SerializeField]
	protected Button _cancelButton;

	[SerializeField]
	protected Button _enterButton;

	[SerializeField]
	protected Text _title;

	[SerializeField]
	protected Text _inputLabel;

	[SerializeField]
	protected Text _acceptTitle;

	[SerializeField]
	protected Text _declineTitle;

	[SerializeField]
	private Text _feedback;

	private event Action<string> _valueEntered;

	private event Action _actionCancelled;

	/// <summary>
	/// When false, the popup stays open after enter, and the caller must close it or keep it open
	/// for another attempt.
	/// </summary>
	private bool _shouldDestroyOnAccept;

	public event Action<string> ValueEntered
	{
		add
		{
			this._valueEntered += value;
		}
		remove
		{
			this._valueEntered -= value;
		}
	}

	public event Action ActionCancelled
	{
		add
		{
			this._actionCancelled += value;
		}
		remove
		{
			this._actionCancelled -= value;
		}
	}

	public string Feedback
	{
		get { return _feedback.text; }
		set { _feedback.text = value; }
	}

	public string CurrentInput{ get { return _inputField.text; }}

	public static UITextInputPopup Create(string title, string inputLabel, bool destroyOnAccept, string acceptTitle = "Enter", string declineTitle = "Cancel")
	{
		var element = UIElementSpawner.CreateElementRenderedOnTop(_textInputPrefab.Prefab, UICanvasType.Popup);
		var popup = element.GetComponent<UITextInputPopup>();
		popup.Init(title, inputLabel, destroyOnAccept, acceptTitle, declineTitle);

		return popup;
	}

	protected override void Awake()
	{
		base.Awake();

		_enterButton.onClick.AddListener(EnterButtonClicked);
		_cancelButton.onClick.AddListener(CancelButtonClicked);
	}

	public void Init(string title, string inputLabel, bool destroyOnAccept, string acceptTitle = "Enter", string declineTitle = "Cancel")
	{
		_title.text = title;
		_inputLabel.text = inputLabel;
		_acceptTitle.text = acceptTitle;
		_declineTitle.text = declineTitle;
		_shouldDestroyOnAccept = destroyOnAccept;
	}

	private void EnterButtonClicked()
	{
		if (_valueEntered != null)
		{
			// Handlers run before any destroy, so they can still read CurrentInput or set
			// Feedback.
			_valueEntered(_inputField.text);
		}

		if (_shouldDestroyOnAccept)
		{
			Destroy(gameObject);
		}
	}

	private void CancelButtonClicked()
	{
		if (_actionCancelled != null)
		{
			_actionCancelled();
		}
		Destroy(gameObject);
	}
}

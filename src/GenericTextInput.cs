/*
 * Shows a text prompt. CreateTextInput loads the prompt prefab from resources, spawns it on top of
 * the main canvas and initializes its component with the title, the cancel text and a completion
 * callback. Pressing the confirm button passes the current text of the input label to that
 * callback. If the prefab, the instance or the component is missing, creation stops without
 * showing anything.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class GenericTextInput : MonoBehaviour
{
	#region Fields 

	[SerializeField] private Text _title;
	[SerializeField] private Text _cancelButtonText;
	[SerializeField] private Button _confirmButton;
	[SerializeField] private Text _InputField;

	private Action<string> _completeInput;

	private const string INPUT_PREFAB_NAME = "33.x_Popup_GenericTextInput";

	#endregion

	#region Methods 

	public static void CreateTextInput(string title, 
	                                   string confirmButtonText, 
	                                   string cancelButtonText, 
	                                   Action<String> completeInput)
	{
		GameObject element = ObmeLorResources.Instance.Load(string.Format("GUI/{0}", INPUT_PREFAB_NAME)) as GameObject;
		if(element != null)
		{
			GameObject instance = UIElementSpawner.CreateElementRenderedOnTop(element, 
			                                                           UICanvasType.Main, 
			                                                           string.Empty,
			                                                           null);
			if(instance != null)
			{
				GenericTextInput input = instance.GetComponent<GenericTextInput>();
				if(input != null)
				{
					input.Initialize(title, confirmButtonText, cancelButtonText, completeInput);
				}
			}
		}
	}

	private void Initialize(string title, 
	                        string confirmButtonText, 
	                        string cancelButtonText, 
	                        Action<String> completeInput)
	{
		_title.text = title;
		_cancelButtonText.text = cancelButtonText;
		if(_confirmButton != null)
		{
			// A listener is added on each Initialize call, and CreateTextInput calls Initialize
			// once per new instance.
			_confirmButton.onClick.AddListener(CompleteInput);
		}

		_completeInput = completeInput;
	}

	private void CompleteInput()
	{
		// Reads the label at press time, so the callback gets whatever was typed when confirm was
		// pressed.
		_completeInput(_InputField.text);
	}

	#endregion
}

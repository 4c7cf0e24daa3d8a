/*
 * Restores the saved quality level under the key "QualitySettings", defaulting to High, and
 * applies it at Awake. It then syncs the three toggles and attaches listeners. Choosing a toggle
 * applies its level and saves it for the next launch.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIQualitySettingsController : MonoBehaviour
{
	[SerializeField]
	private Toggle _highButton;
	[SerializeField]
	private Toggle _mediumButton;
	[SerializeField]
	private Toggle _lowButton;

	private PersistentInteger _savedSettings;
	
	private void Awake()
	{
		_savedSettings = new PersistentInteger("QualitySettings", (int)Enums.GameQualitySettings.High);
		QualitySettings.SetQualityLevel(_savedSettings.Value);
		
		// Syncs the toggles to the applied level. This runs before the listeners are attached, so
		// it does not fire ChangeSettings.
		_highButton.isOn = QualitySettings.GetQualityLevel() == (int)Enums.GameQualitySettings.High;
		_mediumButton.isOn = QualitySettings.GetQualityLevel() == (int)Enums.GameQualitySettings.Medium;
		_lowButton.isOn = QualitySettings.GetQualityLevel() == (int)Enums.GameQualitySettings.Low;
		
		// The bool argument is ignored, so any value change of a toggle, on or off, applies that
		// toggle's level.
		_highButton.onValueChanged.AddListener((a)=>{
			ChangeSettings(Enums.GameQualitySettings.High);
		});
		_mediumButton.onValueChanged.AddListener((a)=>{
			ChangeSettings(Enums.GameQualitySettings.Medium);
		});
		_lowButton.onValueChanged.AddListener((a)=>{
			ChangeSettings(Enums.GameQualitySettings.Low);
		});
	}
	
	private void ChangeSettings(Enums.GameQualitySettings settings)
	{
		QualitySettings.SetQualityLevel((int)settings);
		_savedSettings.Value = (int)settings;
	}
}

/*
 * Writes the player's current level into a text once at Start, and logs a warning if the text is
 * not assigned.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIDisplayPlayerLevel : UIBaseComponentController {
	[SerializeField]
	private Text _levelText;

	private void Start() {
		if (_levelText != null) {
			_levelText.text = ExperienceManager.PlayerCurrentLevel.ToString();
		}
		else {
			Debug.LogWarning("Level text is null");
		}
	}
}

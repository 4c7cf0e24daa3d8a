/*
 * At Start, sets a slider to the fraction of the current level's experience range the player has
 * covered.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIDisplayXPBar : UIBaseComponentController {
	[SerializeField]
	private Slider _progressBar;

	private void Start() {
		if (_progressBar != null) {
			FillXPBar();
		}
		else {
			Debug.LogWarning("Level progress bar is null");
		}
	}

	private void FillXPBar() {
		int currentLevelXP = ExperienceManager.PlayerExperience;
		int totalExperienceForLevel = ExperienceManager.StartingExperienceForLevelOfExperience(currentLevelXP);
		int totalExperienceForNextLevel = ExperienceManager.EndExperienceForLevelOfExperience(currentLevelXP);
		int deltaExperienceThisLevel = totalExperienceForNextLevel - totalExperienceForLevel;
		// Example: for a level running from 100 to 300 with 150 experience, delta is 50 of 200, so
		// the bar shows 0.25. Clamping keeps the value between 0 and 1.
		int delta = Mathf.Clamp(currentLevelXP - totalExperienceForLevel, 0, deltaExperienceThisLevel);
		float progress = (float)delta / deltaExperienceThisLevel;
		_progressBar.value = progress;
	}
}

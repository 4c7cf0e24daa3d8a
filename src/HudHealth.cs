using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

/// <summary>
/// Displays the user's current health and sizes the bar accordingly
/// </summary>
public class HudHealth : UICutoffBar {
	
	[SerializeField] private Text _current;	// Text displaying the user's current health
	[SerializeField] private Text _max;		// Text displaying the user's max health
	

	/// <summary>
	/// Updates the bar size and text based on the current health percentage
	/// </summary>
	/// <param name="playerHealth">The health to update the health bar to</param>
	/// <param name="damage">The amount of damage the the health bar displays</param>
	public void UpdateHealth(Health playerHealth, float damage, bool criticalHit) {
		// The bar takes the current-to-max ratio, so 30 of 120 health sets it to 0.25.
		SetToPercent(playerHealth.CurrentHealth / playerHealth.MaxHealth);
		// The cast drops any fraction, so 0.6 health reads as 0 while the bar still shows a
		// sliver.
		_current.text = ((int)playerHealth.CurrentHealth).ToString();
		_max.text = ((int)playerHealth.MaxHealth).ToString();
	}
	
	/// <summary>
	/// Updates the health display to the passed health values
	/// </summary>
	/// <param name="playerHealth">The health to update the health bar to</param>
	public void UpdateHealth(Health playerHealth) {
		SetToPercent(playerHealth.CurrentHealth / playerHealth.MaxHealth);
		_current.text = ((int)playerHealth.CurrentHealth).ToString();
		_max.text = ((int)playerHealth.MaxHealth).ToString();
	}

	/// <summary>
	/// Updates the UI when the player is killed
	/// </summary>
	/// <param name="info">Damage info associated with the player's death</param>
	public void PlayerKilled(DamageInfo info) {
		// Only the current value is zeroed; the max text keeps its last value.
		SetToPercent(0.0f);
		_current.text = "0";
	}
	
}

using ObmeLor.Common;
using UnityEngine;
using UnityEngine.UI;

using Logger = ObmeLor.Common.Logger;

/// <summary>
/// Displays information about a player who is in the matchmaking lobby
/// </summary>
public class UIMatchmakingPlate : MonoBehaviour
{
	[SerializeField]
	private Text _playerName;
	[SerializeField]
	private Image _playerSpriteIcon;
	[SerializeField]
	private Image _playerPlateImage;
	public bool Populated;

	/// <summary>
	/// Called when a player connects to the match.
	/// The player passed in can be from either team color.
	/// </summary>
	public void Populate(PhotonPlayer displayedPlayer)
	{
		// Shows the name and icon that Reset hides. Populated tells callers whether this plate
		// already holds a player.
		_playerName.gameObject.SetActive(true);
		_playerSpriteIcon.enabled = true;

		_playerName.text = displayedPlayer.name;
		_playerPlateImage.color = displayedPlayer.TeamDisplayColor();
		_playerSpriteIcon.sprite = displayedPlayer.ChampionSkinIcon();

		Populated = true;
	}

	/// <summary>
	/// Disable the plate and set its values to defaults, so it is ready for future use
	/// </summary>
	public void Reset()
	{
		// Hides the name and icon and sets the plate color back to white, so the plate can be
		// populated again.
		Populated = false;

		_playerName.gameObject.SetActive(false);
		_playerSpriteIcon.enabled = false;
		_playerPlateImage.color = Color.white;
	}
}

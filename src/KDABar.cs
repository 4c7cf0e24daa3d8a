/*
 * Keeps the local player's kill and death counts and rank on screen. Each kill event updates one
 * counter and then recomputes the rank from the shared per-player kill table. The rank is also
 * recomputed when the HUD is enabled and whenever a player leaves the scoreboard.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class KDABar : MonoBehaviour
{

	[SerializeField]
	private Text _killCounterText;
	[SerializeField]
	private Text _deathCounterText;
	[SerializeField]
	private Text _rankPositionText;
	private int _killCounter = 0;
	private int _deathCounter = 0;
	private int _rankPosition;

	/// <summary>
	/// Handlers are added here and removed in OnDisable, so re-enabling does not register them
	/// twice.
	/// </summary>
	void OnEnable()
	{
		BBLGameManager.Instance.OnPlayerKilled += PlayerKilled;
		PlayerInfoManager.Instance.playerRemovedFromScoreboard += UpdateRank;
		UpdateRank();
	}

	void OnDisable()
	{
		BBLGameManager.Instance.OnPlayerKilled -= PlayerKilled;
		PlayerInfoManager.Instance.playerRemovedFromScoreboard -= UpdateRank;
	}

	private void PlayerKilled(DamageInfo info)
	{
		// The victim check runs first, so an event where the local player is both victim and
		// attacker counts only as a death.
		if (info.VictimId == GameObjectManager.Instance.LocalPlayerId)
		{
			_deathCounter++;
			_deathCounterText.text = _deathCounter.ToString();
		}
		else if (info.AttackerId == GameObjectManager.Instance.LocalPlayerId)
		{
			_killCounter++;
			_killCounterText.text = _killCounter.ToString();

		}
		UpdateRank();
	}

	private void UpdateRank()
	{
		Dictionary<string, int> playerKills = PlayerInfoManager.Instance.NumberOfKills;
		int index = 0;
		int amount = GameObjectManager.Instance.Players.Count;
		// The rank starts one past the player count and drops by one for each table entry with
		// kills at or below the local count. Ties therefore favour the local player.
		_rankPosition = amount + 1;

		foreach (var playerInfo in playerKills)
		{
			index++;
			var kills = playerInfo.Value;
			if (kills <= _killCounter)
			{
				_rankPosition--;
			}
			
		}
		// This also lowers the rank once for each player missing from the table. Example with 4
		// players, entries {5, 3, 2, 0} and a local count of 3: 5 − 3 − 0 = 2, shown as "2nd".
		_rankPosition -= amount - index;



		string rankMoniker;
		// Only 1, 2 and 3 get "st", "nd" and "rd"; every other number gets "th".
		switch (_rankPosition)
		{
			case 1:
				rankMoniker = "st";
				break;

			case 2:
				rankMoniker = "nd";
				break;

			case 3:
				rankMoniker = "rd";
				break;

			default:
				rankMoniker = "th";
				break;
		}
		_rankPositionText.text = _rankPosition.ToString() + rankMoniker;
	}

}

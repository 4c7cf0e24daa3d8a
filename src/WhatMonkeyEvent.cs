using UnityEngine;

/// <summary>
/// A funny easter egg enemy that you probably don't know about
/// </summary>
public class WhatMonkeyEvent : EventBase
{
	private int _eventId;

	/// <summary>
	/// Refers to the id of the event in the main battle logic
	/// </summary>
	public int EventId
	{
		get
		{
			return _eventId;
		}
	}

	/// <summary>
	/// Setups the main cycle of the character
	/// </summary>
	protected override void EventSetup()
	{
		// With no big enemy profile the event never registers or spawns anything.
		if (Profile.BigEnemies.Count <= 0)
		{
			return;
		}

		// Registered on every client so each one knows the event id, even though only the master
		// spawns the enemy.
		_eventId = BBLGameManager.Instance.AddEvent(gameObject);

		if (!PhotonNetwork.isMasterClient)
		{
			return;
		}
	
		// Only the first big enemy label is used.
		GameObjectManager.Instance.CreateEnemy(ProfileManager.Instance.GetEnemyProfile(Profile.BigEnemies[0]), 1, transform.position, transform.rotation);
	}

	/// <summary>
	/// Assigns the death method to the health component of the object
	/// </summary>
	/// <param name="whatMonkeyHealth">What monkey's health</param>
	public void AssignDeathEvent(Health whatMonkeyHealth)
	{
		whatMonkeyHealth.OnDeath += OnWhatMonkeyDeath;
	}

	/// <summary>
	/// On What Monkey Death
	/// </summary>
	private void OnWhatMonkeyDeath(DamageInfo info)
	{
		// Only the master gives coins and destroys the event.
		if (!PhotonNetwork.isMasterClient)
		{
			return;
		}

		Team attackingTeam = BBLGameManager.Instance.GetPlayerTeam(IdManager.Instance.GetPlayerNetworkId(info.AttackerId));
		Team currentTeam = BBLGameManager.Instance.GetPlayerTeam(PhotonNetwork.player.ID);

		// Coins are given only when the killer is on the master client's team.
		if (attackingTeam != null && currentTeam != null && attackingTeam == currentTeam)
		{
			BBLGameManager.Instance.ChangeKillCoins(Profile.MainKillCoins);
		}

		GameObjectManager.Instance.DestroyGameObject(gameObject, false);
	}
}

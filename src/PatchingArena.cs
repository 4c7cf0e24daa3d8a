/*
 * Arena that, when offline, makes the local player invincible and waits for the play tutorial and
 * patching to complete. It then announces completion, removes the player and loads the main menu.
 * It adds a tutorial loadout switch before the base startup and runs its exit sequence from the
 * base's delayed-initialize hook.
 */
using System.Collections;
using UnityEngine;

// ReSharper disable once CheckNamespace
public class PatchingArena : Arena
{
    private const string TUTORIAL_ABILITY_LABEL = "ab001";
    private const string TUTORIAL_PRIMARY_WEAPON_LABEL = "wp000";
	private const string PATCHING_COMPLETE_ANNOUNCEMENT_TEXT = "Patching completed!";

    private const float EXIT_TIME_AFTER_TIER_FULFILLED = 2f;
    private const float PLAYER_NOT_CONTROLLABLE_DURATION = 3f;

    private const float DATA_RETRY_TIME = 20f;

	protected override void Start()
	{
        // Setup patching tutorial if active and in offline mode
		if (BBLGameManager.Instance.CompletedPlayTutorial == false && PhotonNetwork.offlineMode)
		{
            LoadoutManager.Instance.SwitchCurrentLoadout(Enums.ChampionType.oliver);
            AbilityProfile tutorialAbility = ProfileManager.Instance.GetAbilityProfile(TUTORIAL_ABILITY_LABEL);
		}

		base.Start();
	}

    protected override void DelayedInitializeCompleted()
    {
		if (PhotonNetwork.offlineMode)
		{
			// Player should be invincible during this tutorial
			if (GameObjectManager.Instance.LocalPlayerComponent != null)
			{
				GameObjectManager.Instance.LocalPlayerComponent.SetInvincible(true);
			}
			StartCoroutine(ExitArenaRoutine());
		}
        
    }

    /// <summary>
    /// Polls tutorial completion every second, then patching every two seconds. After that, at
    /// least five seconds pass with the player not controllable and the HUD hidden for the last
    /// two, before the player is destroyed and the menu loads a frame later.
    /// </summary>
    private IEnumerator ExitArenaRoutine()
    {
        while (BBLGameManager.Instance.CompletedPlayTutorial == false)
        {
            yield return new WaitForSeconds(1f);
        }

        while (PatchingManager.Instance.IsPatchingComplete() == false)
        {
            yield return new WaitForSeconds(EXIT_TIME_AFTER_TIER_FULFILLED);
        }

        SpawningManager.Instance.ClearEnemies();

        GameObjectManager.Instance.LocalPlayerComponent.IsControllable = false;

		BBLGameManager.Instance.MakeAnnouncement(PATCHING_COMPLETE_ANNOUNCEMENT_TEXT);

        yield return new WaitForSeconds(PLAYER_NOT_CONTROLLABLE_DURATION);

        HudManager.Instance.HideHud(Enums.LocalPlayerType.PlayerOne);

        yield return new WaitForSeconds(2f);

        GameObjectManager.Instance.LocalPlayer.TrySetActive(false, true);
        GameObjectManager.Instance.DestroyGameObject(GameObjectManager.Instance.LocalPlayer);

        yield return null;
        BBLGameManager.Instance.LoadLevel("MainMenu"); 
    }
}

/// <summary>
/// Heals the local player when the consumable's owner is on the local player's team: it plays the
/// heal sound and heals by MaxHealth times the profile amount, so 100 and 0.25 give 25. The
/// component then removes itself either way.
/// </summary>
public class TeamHealConsumable : KillCoinConsumableBase
{    
    //constants
    private const string TEAM_HEAL_SOUND = "sfx_consumable_teamhealth";

    void Start()
    {
        int localTeamId = BBLGameManager.Instance.GetPlayerTeam(PhotonNetwork.player.ID).TeamId;

        // Only heal local player if on the same team
        if (BBLGameManager.Instance.GetPlayerTeam(_photonView.owner.ID).TeamId == localTeamId)
        {
            Health localPlayer = GameObjectManager.Instance.LocalPlayer.GetComponent<Health>();

            AudioManager.Instance.PlayResourceAudioClip(TEAM_HEAL_SOUND);

            if (localPlayer != null)
            {
                localPlayer.Heal(localPlayer.MaxHealth * _profile.Amount);
            }
        }

        Finish(new DamageInfo());
    }

    protected override void Finish(DamageInfo info)
    {
        Destroy(this);
    }
}

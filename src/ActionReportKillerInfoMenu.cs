/*
 * Shows the player who made a kill on the action report. Populate puts the killer's network name
 * on the gamer tag label. It then rebuilds a model of the killer on the character displayer from
 * the loadout in the killer's Photon custom properties, and adds the team color and the weapon the
 * killer holds. HideKillerInfo switches the displayer off and puts a placeholder tag back.
 */
using UnityEngine;
using UnityEngine.UI;

public class ActionReportKillerInfoMenu : MonoBehaviour
{
    private const string KILLS_LABEL = " Kills";
    private const string DEATHS_LABEL = " Deaths";
    private const string LEVEL_ONE = "1";

    private const string PEPPER_BOX_LABEL = "wp107";

    private const string HUGGABLE_ASSISTED = "Huggable Assisted";

    private const float DISABLE_TIME = 2f;

    [SerializeField]
    private Text _finalWeaponName;

    [SerializeField]
    private Text _gamerTagLabel;

    [SerializeField]
    private CharacterDisplayer _characterDisplayer;

    public void Populate(Identification killerId, PhotonPlayer photonPlayer )
    {
        // The displayer is switched on before any null check below, so it stays visible even when
        // no Player component is found and no model is built.
        _characterDisplayer.TrySetGameObjectActive(true);

        Player player = killerId.OwnerGameObject.GetComponent<Player>();

        // Null when the killer has no Player component or holds no weapon; then no weapon is
        // created and the idle animation is not played.
        WeaponProfile killersFinalWeaponProfile = player != null && player.CurrentWeapon != null ? player.CurrentWeapon.Profile : null;

        _gamerTagLabel.text = photonPlayer != null ? photonPlayer.name : string.Empty;

        Loadout loadout = null;

        // this code is to fix an edge case where we switch loadouts and overwrite/wipe out the custom property of the respawning player just between when the damage event
        // is sent and when we are processing the death here. 
        if (photonPlayer != null && photonPlayer.customProperties.ContainsKey("Loadout"))
        {
            loadout = new Loadout(photonPlayer.customProperties["Loadout"] as string);
        }

        if (player != null && _characterDisplayer != null)
        {
            // The model from an earlier call is cleared first, so a killer with no Loadout
            // property gets no champion but still gets the team color call.
            _characterDisplayer.ClearCurrentChampionObject();
            if (loadout != null) {
                _characterDisplayer.CreateChampion(loadout.Character);
                
                if (loadout.Skin != null)
                {
                    _characterDisplayer.ApplySkin(loadout.Skin);
                }

                foreach (ArmorProfile armorProfile in loadout.Armor.AllArmor)
                {
                    _characterDisplayer.ShowArmor(armorProfile);
                }
            }

            _characterDisplayer.SetCharacterTeamColor(player.CurrentTeamColor);

            if (killersFinalWeaponProfile != null)
            {
                _characterDisplayer.CreateWeapon(killersFinalWeaponProfile, true);
                _characterDisplayer.PlayAnimation(Enums.AnimationType.IdleAux, -1, Enums.AnimationListType.FullBody);
            }
        }
    }

    public void HideKillerInfo()
    {
        _characterDisplayer.TrySetGameObjectActive(false);
        // The label keeps this placeholder until the next Populate.
        _gamerTagLabel.text = "???";
    }
}

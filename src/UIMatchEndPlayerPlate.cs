/*
 * Fills one end-of-match row for a player: the name, kill and death counts looked up by that name,
 * and the champion skin icon. The kill and death icons are tinted with the red colour for the red
 * team and the blue colour for any other team value.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIMatchEndPlayerPlate : UIBaseComponentController
{
    [SerializeField]
    private Image _playerIcon;
    [SerializeField]
    private Image _killsIcon;
    [SerializeField]
    private Image _deathsIcon;
    [SerializeField]
    private Text _displayName;
    [SerializeField]
    private Text _kills;
    [SerializeField]
    private Text _deaths;
    [SerializeField]
    private Color _redTeamColor;
    [SerializeField]
    private Color _blueTeamColor;

    public void Populate(PhotonPlayer player)
    {
        _displayName.text = player.name;

        Color teamColor = player.TeamColor() == Enums.TeamColors.Red ? _redTeamColor : _blueTeamColor;
        _killsIcon.color = teamColor;
        _deathsIcon.color = teamColor;

        _kills.text = PlayerInfoManager.Instance.Kills(player.name).ToString();
        _deaths.text = PlayerInfoManager.Instance.Deaths(player.name).ToString();
        _playerIcon.sprite = player.ChampionSkinIcon();
    }
}

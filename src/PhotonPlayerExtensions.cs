/*
 * Reads a networked player's Loadout and Team custom properties and turns them into a skin icon, a
 * display color, a team enum or a team id.
 */
using UnityEngine;

public static class PhotonPlayerExtensions
{

    public static Sprite ChampionSkinIcon(this PhotonPlayer player)
    {
        string encodedLoadout = player.customProperties["Loadout"] as string;
        Loadout currentLoadout = new Loadout(encodedLoadout);

        Sprite displayModelSprite = ObmeLorResources.Instance.Load<Sprite>(currentLoadout.Skin.GetIconPath());

        return displayModelSprite;
    }

    public static Color TeamDisplayColor ( this PhotonPlayer player)
    {
        // The same integer indexes BBLGameManager's Teams here and is cast straight to TeamColors
        // below, so both treat it as the team's identity.
        int teamId = (int) player.customProperties["Team"];
        Team team = BBLGameManager.Instance.Teams[teamId];
        return team.TeamColor;
    }

    public static Enums.TeamColors TeamColor ( this PhotonPlayer player)
    {
        int teamId = (int) player.customProperties["Team"];
        // The cast does not check range; any integer becomes an enum value.
        return (Enums.TeamColors) teamId;
    }

    public static int TeamId ( this PhotonPlayer player)
    {
        return (int) player.customProperties["Team"];
    }
}

/*
 * Builds the end-of-match screen. On Start it reads the blue and red teams from the game manager,
 * spawns one plate per teammate under each team's parent, and fills the plates in roster order. It
 * then shows each team's kill count as its score and picks a win, lose or draw message for the
 * local player. The home and next buttons both hide this popup and show the rewards popup, and
 * next also raises AgainButtonPressed. CreatePopup is the entry point: it spawns the prefab on the
 * popup canvas.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class UIMatchEndPopup : UIBaseComponentController {
    private const string WIN_MESSAGE = "YOU WON!";
    private const string LOSE_MESSAGE = "YOU LOST!";
    private const string DRAW_MESSAGE = "DRAW!";

    [SerializeField]
    private GameObject _playerPlatePrefab;
    [SerializeField]
    private Text _blueTeamScore;
    [SerializeField]
    private Text _redTeamScore; 
    [SerializeField]
    private Button _home;
    [SerializeField]
    private Button _next;
    [SerializeField]
    private Transform _blueTeamParent;
    [SerializeField]
    private Transform _redTeamParent;
    [SerializeField]
    private Text _matchResult;

    private Team _blueTeam;
    private Team _redTeam;
    /// <summary>
    /// The prefab is looked up by resource path once per type and shared by every CreatePopup call.
    /// </summary>
    private static ResourcesPrefab _matchEndPrefab = new ResourcesPrefab("GUI/UI_MatchEndPopup", false);
    /// <summary>
    /// Static, so subscribers hear presses from any instance; it is raised only from the next
    /// button.
    /// </summary>
    public static event System.Action AgainButtonPressed;

    public static void CreatePopup() {
        UIElementSpawner.CreateElementRenderedOnTop(_matchEndPrefab.Prefab, UICanvasType.Popup, string.Empty);
    }

    /// <summary>
    /// Listener order on next matters: SwitchToAwardsPopup runs before HandleAgainButtonPressed.
    /// SetupPlayerPlates must run before the two display calls, because it is what assigns
    /// _blueTeam and _redTeam.
    /// </summary>
    private void Start() {
        _home.onClick.AddListener(SwitchToAwardsPopup);
        _next.onClick.AddListener(SwitchToAwardsPopup);
        _next.onClick.AddListener(HandleAgainButtonPressed);
        SetupPlayerPlates();
        DisplayTeamScores();
        DisplayMatchResult();
    }

    private void SetupPlayerPlates() {
        GetTeams();
        Dictionary<Enums.TeamColors, UIMatchEndPlayerPlate[]> playerPlatesByTeam = SpawnPlayerPlates();
        PopulatePlayerPlates(playerPlatesByTeam);
    }

    private void GetTeams() {
        // Teams is indexed by the enum's integer value, so its keys must follow the TeamColors
        // numbering.
        _blueTeam = BBLGameManager.Instance.Teams[(int)Enums.TeamColors.Blue];
        _redTeam = BBLGameManager.Instance.Teams[(int)Enums.TeamColors.Red];
    }

    private Dictionary<Enums.TeamColors, UIMatchEndPlayerPlate[]> SpawnPlayerPlates() {
        Dictionary<Enums.TeamColors, UIMatchEndPlayerPlate[]> playerPlatesByTeam = new Dictionary<Enums.TeamColors, UIMatchEndPlayerPlate[]>();
        UIMatchEndPlayerPlate[] blueTeamPlates = SpawnPlayerPlatesForTeam(_blueTeam, _blueTeamParent);
        UIMatchEndPlayerPlate[] redTeamPlates = SpawnPlayerPlatesForTeam(_redTeam, _redTeamParent);
        playerPlatesByTeam.Add(Enums.TeamColors.Blue, blueTeamPlates);
        playerPlatesByTeam.Add(Enums.TeamColors.Red, redTeamPlates);

        return playerPlatesByTeam;
    }

    private UIMatchEndPlayerPlate[] SpawnPlayerPlatesForTeam(Team team, Transform teamParent) {
        // The array is sized from the roster at spawn time, and PopulatePlayerPlatesForTeam later
        // reads Teammates by plate index, so the roster must not shrink between the two steps.
        UIMatchEndPlayerPlate[] playerPlates = new UIMatchEndPlayerPlate[team.Teammates.Count];

        for (int i = 0; i < team.Teammates.Count; i++) {
            GameObject platePrefab = Instantiate(_playerPlatePrefab);
            platePrefab.transform.SetParent(teamParent);
            // The reset runs after SetParent, so it applies relative to the team parent.
            platePrefab.transform.ResetTransformLocally();
            playerPlates[i] = platePrefab.GetComponent<UIMatchEndPlayerPlate>();
        }

        return playerPlates;
    }

    private void PopulatePlayerPlates(Dictionary<Enums.TeamColors, UIMatchEndPlayerPlate[]> playerPlatesByTeam) {
        PopulatePlayerPlatesForTeam(_blueTeam, playerPlatesByTeam[Enums.TeamColors.Blue]);
        PopulatePlayerPlatesForTeam(_redTeam, playerPlatesByTeam[Enums.TeamColors.Red]);
    }

    private void PopulatePlayerPlatesForTeam(Team team, UIMatchEndPlayerPlate[] playerPlates) {
        for (int i = 0; i < playerPlates.Length; i++) {
            playerPlates[i].Populate(team.Teammates[i]);
        }
    }

    private void DisplayTeamScores() {
        _blueTeamScore.text = _blueTeam.Kills.ToString();
        _redTeamScore.text = _redTeam.Kills.ToString();
    }
    
    private void DisplayMatchResult() {
        // The player's team is blue only when its id matches blue's; any other id falls back to
        // red.
        Team userTeam = (_blueTeam.TeamId == PhotonNetwork.player.TeamId()) ? _blueTeam : _redTeam;
        Team otherTeam = (userTeam.TeamId == _blueTeam.TeamId) ? _redTeam : _blueTeam;
        int winningTeamId = (int)BBLGameManager.Instance.WinningTeam;

        // If the winning id matches neither team, both checks fail and the draw message is shown.
        if (userTeam.TeamId == winningTeamId) {
            _matchResult.text = WIN_MESSAGE;
        } 
        else if (otherTeam.TeamId == winningTeamId) {
            _matchResult.text = LOSE_MESSAGE;
        }
        else {
            _matchResult.text = DRAW_MESSAGE;
        }
    }

    private void HandleAgainButtonPressed() {
        if (AgainButtonPressed != null) {
            AgainButtonPressed();
        }

        // When next is clicked, SwitchToAwardsPopup has already hidden the popup with argument
        // false; this second call uses the method's default argument.
        HideAndDisableInteractionAndRaycasts();
    }

    private void SwitchToAwardsPopup() {
        HideAndDisableInteractionAndRaycasts(false);
        // Reuses a rewards popup created earlier with its reward, or else builds one with zero
        // gold.
        UIMatchEndRewardsPopup.ShowPopup();
    }
}

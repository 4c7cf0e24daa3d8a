using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Score displayer.
/// </summary>
public class ScoreDisplayer : UIElement {
	
	private const int TEAM_BACKGROUND = 0;		// Index of the team game-type background in _backgrounds
	private const int BLACK_BACKGROUND = 1;	// Index of the ffa game-type background in _backgrounds
	
	// Icon types
	private const string ICON_FLAG = "Flag";
	private const string ICON_KILLS = "Kills";
	private const string ICON_RANK = "Rank";
	
	[SerializeField] private UIText _leftTextMesh;						// TextMesh corresponding to left side of score
	[SerializeField] private UIText _rightTextMesh;						// TextMesh corresponding to right side of score
	[SerializeField] private List<GameObject> _backgrounds;				// Lists background images to be accessed by their index value (_backgroundImages[TEAM_BACKGROUND] / [FFA_BACKGROUND])
	[SerializeField] private UIIcon _leftIcon;							// The icon to the left of the scoreboard
	[SerializeField] private UIIcon _rightIcon;							// The icon to the right of the scoreboard

	private Enums.GameModeType _gameType;	// The game type that the score board is in
	
	public void Initialize(Enums.GameModeType gameType) {
	}
	
	/// <summary>
	/// Updates the score to the given values
	/// </summary>
	/// <param name="scoreOne">Score to the left side</param>
	/// <param name="scoreTwo">Score to the right side</param>
	public void UpdateScore(int scoreOne, int scoreTwo) {
		_leftTextMesh.SetText(scoreOne.ToString());
		
		// In free-for-all the right text shows scoreTwo as a rank, e.g. 2 becomes "2ND". Only 1 to
		// 3 get their own suffix and all others get "TH". Otherwise it shows scoreTwo.
		if(_gameType == Enums.GameModeType.FreeForAll) {
			string scoreTwoText = scoreTwo.ToString();
			
			// Apply end number
			switch(scoreTwo) {
			case 1:
				scoreTwoText += "ST";
				break;
			case 2:
				scoreTwoText += "ND";
				break;
			case 3:
				scoreTwoText += "RD";
				break;
			default:
				scoreTwoText += "TH";
				break;
				
			}
			
			_rightTextMesh.SetText(scoreTwoText);
		}
		else {	
			_rightTextMesh.SetText(scoreTwo.ToString());
		}
	}
}

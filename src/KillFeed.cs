using UnityEngine;

/// <summary>
/// Shows the most recent kills of the match on two plates
/// </summary>
public class KillFeed : MonoBehaviour {

	[SerializeField] private KillFeedPlate _topPlate;		
	[SerializeField] private KillFeedPlate _bottomPlate;	

	/// <summary>
	/// Unity awake
	/// </summary>
	private void Awake() {
		BBLGameManager.Instance.OnPlayerKilled += ProcessNewKill;
		_topPlate.Init(ReorganizePlates);
		_bottomPlate.Init(ReorganizePlates);
	}

	/// <summary>
	/// Unity on destroy
	/// </summary>
	private void OnDestroy() {
		BBLGameManager.Instance.OnPlayerKilled -= ProcessNewKill;
	}

	/// <summary>
	/// Processes a new kill in the game
	/// </summary>
	/// <param name="info">Damage info associated with the new kill</param>
	private void ProcessNewKill(DamageInfo info) {
		
		// With both plates busy, the newest kill takes the bottom plate, the bottom's kill moves
		// up and the older top kill is dropped.
		if (_bottomPlate.IsActive) {
			DamageInfo oldInfo = _bottomPlate.Info;
			_topPlate.Populate(oldInfo);
			_bottomPlate.Populate(info);
		} 
		else if (_topPlate.IsActive) {
			_bottomPlate.Populate(info);
		}
		else {
			_topPlate.Populate(info);
		}
	}

	/// <summary>
	/// Makes sure the active kill feed plates move any deactivated plates to the top of the hierarchy
	/// </summary>
	private void ReorganizePlates() {
		// When the top plate expires first, the bottom's kill moves up so a lone plate always sits
		// on top.
		if(!_topPlate.IsActive && _bottomPlate.IsActive) {
			DamageInfo oldInfo = _bottomPlate.Info;
			_topPlate.Populate(oldInfo);
			_bottomPlate.FadeOut();
		}
	}
}

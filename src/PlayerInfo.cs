/*
 * Displays a player's loadout and shows either the ready or the not-ready indicator object to
 * match the recorded ready state.
 */
using UnityEngine;

public class PlayerInfo : MonoBehaviour 
{
	[SerializeField]
	private GameObject _notReady;
	[SerializeField]
	private GameObject _ready;
    [SerializeField]
    private LoadoutDisplayer _loadOutDisplayer;

	public bool IsReady
	{
		get;
		set;
	}

    public void Populate( PhotonPlayer player )
    {
        _loadOutDisplayer.DisplayLoadout( player );
    }
	
	public void Ready( bool ready )
	{
		IsReady = ready;

        _notReady.TrySetActive( !ready );
        _ready.TrySetActive( ready );
	}
}

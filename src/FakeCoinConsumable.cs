/*
 * On the owning client, spawns a fake coin through the object manager, passing the profile's
 * amount and duration; Finish does nothing.
 */
using UnityEngine;

public class FakeCoinConsumable : KillCoinConsumableBase
{
	const float SPAWN_HEIGHT 		= 0.5f;
	const float SPAWN_DISTANCE 		= -0.5f;	
	
	static string FAKE_COIN_PREFAB_NAME = "FakeCoin";

	void Start()
	{
		Player player = GetComponent<Player>();
		if( player != null && player.AngleTransform != null )
		{
			if( _photonView != null && _photonView.isMine )
			{
				// The local offset (0, 0.5, -0.5) is half a unit up and half a unit behind, so a
				// player at the origin facing +z drops the coin at (0, 0.5, -0.5).
				Vector3 coinPosition = transform.TransformPoint( new Vector3( 0.0f, SPAWN_HEIGHT, SPAWN_DISTANCE ) );
				_spawnedObject = GameObjectManager.Instance.CreateObject( KILL_COIN_CONSUMABLES + FAKE_COIN_PREFAB_NAME,
				                                                         coinPosition, player.AngleTransform.rotation, _profile.Amount, _profile.Duration );
			}
		}
	}
    		
	protected override void Finish(DamageInfo info) { }
}

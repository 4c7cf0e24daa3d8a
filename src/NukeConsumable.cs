using UnityEngine;

/// <summary>
/// Spawns a falling nuke above the local player's aim point and removes itself once the nuke
/// explodes or the player dies.
/// </summary>
public class NukeConsumable : KillCoinConsumableBase {

    //constants
    private const int GROUND_LAYER      = 10;
    /// <summary>
    /// The aiming mask is built from these layer indices plus the Default layer, so the aim point
    /// lands on ground, terrain or sandbags while ignoring players.
    /// </summary>
    private const int TERRAIN_LAYER     = 11;
    private const string NUKE_FILE_NAME = "Nuke";
    private const string NUKE_TARGET_NAME = "NukeTarget";
    /// <summary>
    /// The nuke starts this many units straight above the aim point, so it falls 35 units before it
    /// can hit the target.
    /// </summary>
    private const float NUKE_SPAWN_HEIGHT = 35f;

    private GameObject _targetObject;

    private void Start()
    {
        if (_player != null && _equipmentController != null)
        {
            // Only spawn on my player
            if (_player.IsMine)
            {
                // Determine target position, factoring for sandbags and terrain but not players
                Vector3 target = _equipmentController.CurrentWeapon.GetAimingTarget(new LayerMask() { value = (1 | 1 << GROUND_LAYER | 1 << TERRAIN_LAYER) });

                //spawn target object
                _targetObject   = GameObjectManager.Instance.CreateObject("KillCoinConsumables/" + NUKE_TARGET_NAME, target, transform.rotation);

                // Create and deliver the nuke with respect to this value
                SpawnNuke(target);
            }
        }
        else
        {
            // Only one owner-only branch reaches spawning; a missing component is logged and the
            // component is left in place.
            Logger.Error("_player component or _equipmentController is null.");
        }
    }

    private void SpawnNuke(Vector3 targetPosition)
    {
        // The owner id and the profile's amount are passed to the spawned nuke as instantiation
        // data, which the nuke reads as owner and damage.
        GameObject nuke = GameObjectManager.Instance.CreateObject("KillCoinConsumables/" + NUKE_FILE_NAME, targetPosition + (Vector3.up * NUKE_SPAWN_HEIGHT), transform.rotation, _player.OwnerId, _profile.Amount);

        if (nuke != null)
        {
            Nuke nukeComponent = nuke.GetComponent<Nuke>();
            if (nukeComponent != null)
            {
                // Finish runs when the nuke collides, which also removes the target marker.
                nukeComponent.OnExplode += Finish;
            }
        }
    }

    /// <summary>
    /// Called on explosion, so the target marker is only destroyed on this path and not on death.
    /// </summary>
    protected void Finish()
    {
        //destroy target object
        GameObjectManager.Instance.DestroyGameObject(_targetObject);

        FinishNuke();
    }

    /// <summary>
    /// Called on the owner's death through the base class subscription; the nuke itself keeps
    /// falling.
    /// </summary>
    protected override void Finish(DamageInfo info)
    {
        FinishNuke();
    }

    private void FinishNuke()
    {
        // Unsubscribe from the health death event
        if (_health != null)
        {
            // Unsubscribing stops a later death from calling back into a destroyed component.
            _health.OnDeath -= Finish;
        }

        // Destroy the component after setting the player conditions back to normal
        Destroy(this);
    }
}

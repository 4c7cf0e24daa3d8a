using UnityEngine;

/// <summary>
/// Attaches a shield model to the player for the profile's duration.
/// </summary>
public class ShieldConsumable : KillCoinConsumableBase
{
    //constants
    private const string SHIELD_FILE_NAME = "KillCoin_Shield";

    private void Start()
    {
        // Spawn the shield
        _spawnedObject = Instantiate(ObmeLorResources.Instance.Load("KillCoinConsumables/" + SHIELD_FILE_NAME), transform.position, Quaternion.identity) as GameObject;

        // Set the object as a child
        if (_spawnedObject != null)
        {
            // Parenting makes the shield move with the player and be destroyed with it.
            _spawnedObject.transform.parent = transform;

            // If the player is not visible, hide the shield as well
            if (!_player.IsVisible)
            {
                // Hidden players keep their shield hidden too, so its renderers are turned off
                // here; this assumes the player component exists.
                Renderer[] renderers = _spawnedObject.GetComponentsInChildren<Renderer>();
                foreach (Renderer rend in renderers)
                {
                    rend.enabled = false;
                }
            }

            if (_health != null)
            {
                // The timed finish only starts when a Health component exists, so without it the
                // shield stays until the player object goes away.
                StartCoroutine(WaitForEffectDuration());
            }
            else
            {
                Logger.Error("health component is null.");
            }
        }
        else
        {
            Logger.Error("Shield prefab is null.");
        }
    }

    protected override void Finish(DamageInfo info)
    {
        // Remove the spawned shield
        GameObjectManager.Instance.DestroyGameObject(_spawnedObject);

        // Remove this component
        Destroy(this);
    }
}

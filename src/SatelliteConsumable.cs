using UnityEngine;

/// <summary>
/// Spawns a satellite above the player that follows the player's aim transform and, for the owner,
/// fires whenever the player's weapon fires.
/// </summary>
public class SatelliteConsumable : KillCoinConsumableBase
{
    //constants
    private const string SATELLITE_FILE_NAME = "Satellite";
    /// <summary>
    /// The satellite appears 10 units above the player's position.
    /// </summary>
    private const float VERTICAL_OFFSET = 10;

    private GameObject _spawnedSatelliteGameObject;
    private Satellite _satelliteComponent;
    private SmoothFollow _smoothFollow;
    private System.Action _unsubscribeFire;

    private void Start()
    {
        CreateSatellite();
        StartCoroutine(WaitForEffectDuration());
    }

    private void OnDestroy()
    {
        // Unsubscribes only where it subscribed, which was for the owner only; this assumes a
        // PhotonView is present.
        if (_photonView.isMine)
        {
            BBLGameManager.Instance.PerspectiveModeChanged -= SetupSatelliteTarget;
        }
    }

    private void CreateSatellite()
    {
        // Create the Satellite
        if (_spawnedSatelliteGameObject == null)
        {
            // Every client creates its own local copy rather than a networked one, so each client
            // sets up its own follow target.
            _spawnedSatelliteGameObject = Instantiate(ObmeLorResources.Instance.Load("KillCoinConsumables/" + SATELLITE_FILE_NAME), transform.position + (Vector3.up * VERTICAL_OFFSET), Quaternion.identity) as GameObject;

            if (_spawnedSatelliteGameObject != null)
            {
                // Set up the target and follow component
                _smoothFollow = _spawnedSatelliteGameObject.GetComponent<SmoothFollow>();
                // The follow target is also reset whenever the perspective mode changes, for the
                // owner only.
                SetupSatelliteTarget();

                // If this is my character, we have to give the controller a reference to the weapon controller and wire up effects
                if (_photonView.isMine)
                {
                    // Save Satellite component for reference, and connect some variavbles and delegates
                    _satelliteComponent = _spawnedSatelliteGameObject.GetComponent<Satellite>();
                    if (_satelliteComponent != null)
                    {
                        // Fire is hooked to whichever weapon is current now; a later weapon switch
                        // is not followed.
                        _satelliteComponent.PlayerWeaponController = _equipmentController.CurrentWeapon;

                        // Add a delegate to the player's weapon. This happens after fired, so no need to _equipmentController.Mobiles.InstantiateProjectile
                        _equipmentController.CurrentWeapon.OnProjectileFired += _satelliteComponent.Fire;
                        var firingWeapon = _equipmentController.CurrentWeapon;
                        var satellite = _satelliteComponent;
                        _unsubscribeFire = () => firingWeapon.OnProjectileFired -= satellite.Fire;
                    }

                    BBLGameManager.Instance.PerspectiveModeChanged += SetupSatelliteTarget;
                }
            }
        }
    }

    private void SetupSatelliteTarget()
    {
        if (_smoothFollow != null && _player != null && _player.AngleTransform != null)
        {
            _smoothFollow.Target = _player.AngleTransform;
        }
    }

    protected override void Finish(DamageInfo info)
    {
        // Unsubscribe from projectile firing event before destroying of the object to avoid trying to find a target
        if (_unsubscribeFire != null)
        {
            // Unsubscribing first keeps the weapon from calling Fire on a destroyed satellite.
            _unsubscribeFire();
            _unsubscribeFire = null;
        }

        // Remove the spawned satellite
        Destroy(_spawnedSatelliteGameObject);

        // Remove this component
        Destroy(this);
    }
}

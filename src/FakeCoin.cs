using UnityEngine;
using System.Collections;

/// <summary>
/// A decoy coin that inverts the local player's controls for a while instead of awarding a coin.
/// </summary>
public class FakeCoin : Pickupable
{
    [SerializeField]
    private GameObject _child;
    /// <summary>
    /// Touches are ignored until two frames after network instantiation, so a coin spawned inside a
    /// player is not picked up at once.
    /// </summary>
    private bool _isInGracePeriod;

    [SerializeField]
    private float _durationOfEffect = 3;

    protected override void Awake()
    {
        base.Awake();

        // Set the bool to true for a split second
        _isInGracePeriod = true;
    }

    private void OnPhotonInstantiate(PhotonMessageInfo info)
    {
        // Instantiation data must hold the lifetime followed by the effect duration, both as
        // floats; otherwise the serialized values are kept.
        if (_photonView.instantiationData != null && _photonView.instantiationData.Length >= 2)
        {
            _lifeTime = (float)_photonView.instantiationData[0];
            _durationOfEffect = (float)_photonView.instantiationData[1];
        }

        // End the grace period
        StartCoroutine(EndGracePeriodRoutine());
    }

    System.Collections.IEnumerator EndGracePeriodRoutine()
    {
        // The grace period lasts exactly two frames.
        yield return null;
        yield return null;

        // End the grace period
        _isInGracePeriod = false;
    }

    protected override void TriggerEntered(Player player)
    {
        if (_isInGracePeriod)
        {
            return;
        }

        // Dead players cannot take the coin; every client marks it picked up, but only the
        // toucher's own client gets the inverted controls.
        if (player.IsAlive)
        {
            if (player.IsMine)
            {
                // inverts the player's controls for the duration of the effect
                InputStrategyManager.Instance.Strategy.InvertControls(_durationOfEffect);

                // spawn off the fake kill coin particle
                player.PlayKillCoinParticle(false);
            }

            // Destroy the coin
            _pickedUp = true;
            GameObjectManager.Instance.DestroyGameObject(gameObject);
        }
    }
}

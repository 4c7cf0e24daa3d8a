/// <summary>
/// Adds a timed speed modifier on the owner's client only.
/// </summary>
public class SpeedBoostConsumable : KillCoinConsumableBase
{
    //constants
    private const string SPEED_BOOST_SOUND = "sfx_consumable_speed";

    void Start()
    {
        // If this is a real player
        if (_photonView != null)
        {
            if (!_photonView.isMine)
            {
                return;
            }
        }

        // Setup the speed boost
        if (_player != null)
        {
            // The modifier takes the duration itself, so Finish does not need to remove it.
            _player.MovementSpeed.AddModifier(_profile.Duration, _profile.Amount);
            _player.PlaySound(SPEED_BOOST_SOUND, 1f);
        }

        // Non-owners return before this line, so on those clients the component is never removed.
        StartCoroutine(WaitForEffectDuration());
    }

    protected override void Finish(DamageInfo info)
    {
        // Now destroy this script
        Destroy(this);
    }
}

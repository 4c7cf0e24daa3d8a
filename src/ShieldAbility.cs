/*
 * Gives the player a ProtectionPercentage damage-protection modifier for AbilityDuration, applied
 * only where the Health object's PhotonView is owned locally.
 */
using UnityEngine;

public class ShieldAbility : AbilityBase
{
    private Health _health;

    public float ProtectionPercentage { get; set; }

    protected override void Awake()
    {
        base.Awake();
        // Looked up once here; if it is missing, every later Use only logs a warning.
        this._health = this._player.GetComponent<Health>();
    }

    public override void Use()
    {
        ShieldPlayer();
    }

    private void ShieldPlayer()
    {
        if (this._health != null)
        {
            PhotonView view = this._health.GetComponent<PhotonView>();
            // Skips non-owned copies so the modifier is added only on the owning client.
            if (view != null && view.isMine)
            {
                _health.ProtectionModifier.AddModifier(this.AbilityDuration, this.ProtectionPercentage);        
            }
        }
        else
        {
            Debug.LogWarning("Health is null in ShieldAbility");
        }
    }
}

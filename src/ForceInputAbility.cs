/*
 * Pushes the local player forward for ForceInputDuration by forcing an input direction, and can
 * block aiming for that time.
 */
using System.Collections;
using UnityEngine;


public class ForceInputAbility : AbilityBase
{
  private const string DISABLE_AIMING_LABEL = "disableaiming";
  public bool CanPerformAiming = true;

  public float ForceInputDuration { get; set; }
  public float ForceInputAmount { get; set; }

  public override void Use()
  {
    // Copies of this ability on other clients' players do nothing.
    if (GameObjectManager.Instance.LocalPlayer != transform.root.gameObject)
    {
      return;
    }

    if (_player != null)
    {
      StartCoroutine(ForceInputRoutine());
    }
    else
    {
      Logger.Error("No Player component found for ability ForceInputAbility!");
    }
  }

  protected override void OnDeathHandler(DamageInfo info)
  {
    // Both values are reset at once on death; the coroutine keeps running and resets them again
    // later.
    _player.ForcedInputDirection = null;
    _player.CanPerformAiming = true;

    base.OnDeathHandler(info);
  }

  IEnumerator ForceInputRoutine()
  {
    // Setting the public field to false blocks aiming during the push and allows it again
    // afterwards.
    if (!CanPerformAiming)
    {
      _player.CanPerformAiming = false;
    }

    // Only the z component is forced; for example, a ForceInputAmount of 1 gives (0, 0, 1).
    _player.ForcedInputDirection = new Vector3(0, 0, ForceInputAmount);

    yield return new WaitForSeconds(ForceInputDuration);

    _player.ForcedInputDirection = null;
    if (!CanPerformAiming)
    {
      _player.CanPerformAiming = true;
    }
  }
}

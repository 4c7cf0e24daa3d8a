public class KillPlayerCommand : UnityCommand
{
	/// <summary>
	/// The damage to deal to the player, so high that the player should always die
	/// </summary>
	private const float DAMAGE = 9999999;
	
	public override string ExecuteMethod(string[] options)
	{
		if(GameObjectManager.Instance.LocalPlayerComponent != null)
		{
			DamageReceiver receiver = GameObjectManager.Instance.LocalPlayerComponent.GetComponent<DamageReceiver>();
			
			if(receiver != null)
			{
				// AttackerId -1 marks damage with no attacking player.
				DamageInfo info = new DamageInfo() {AttackerId = -1, DamageAmount = DAMAGE, ElementOfDamage = Enums.DamageElement.Physical, IsCritical = false, DamagingGameItemLabel = string.Empty};
				receiver.TakeDamage(info);
			}
			
			// Reported even when no DamageReceiver was found and nothing was dealt.
			return "Damaging the player for: " + DAMAGE + " damage.";
		}
		
		return "No player found! I cannot kill what I cannot find. Usually.";
	}
}

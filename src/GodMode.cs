using UnityEngine;

#if UNITY_EDITOR || DEBUG
/// <summary>
/// Flicks on and off instant kill on the player so they can't be hurt
/// </summary>
public class GodMode : UnityCommand
{
	/// <summary>
	/// godMode
	/// </summary>
	public override string ExecuteMethod(string[] options)
	{
		if(GameObjectManager.Instance.LocalPlayer != null)
		{
			GameObject player = GameObjectManager.Instance.LocalPlayer;

			if(player != null)
			{
				Health health = player.GetComponent<Health>();
				if(health != null)
				{
					health.IsInvincible = !health.IsInvincible;

					return "Player is: " + (health.IsInvincible ? "invincible" : "not invincible");
				}
			}
		}
		
		return "player could not be found";
	}
}
#endif //#if UNITY_EDITOR || DEBUG

/// <summary>
/// Awards the user whatever achievement that is asked to be awarded.
/// </summary>
public class AwardAchievement : UnityCommand
{
	/// <summary>
	/// awardAchievement <achievementLabel>
	/// </summary>
	public override string ExecuteMethod(string[] options)
	{
		// Exactly one label is accepted; extra words are rejected rather than joined.
		if(options.Length != 1)
		{
			return "Expected 1 element, recieved: " + options.Length;
		}
		
		AchievementManager.Instance.ForceAwardAchievement(options[0]);
		
		return "awarded achievement: " + options[0];
	}
}

/// <summary>
/// Console command that checks a boost profile exists for the first argument before asking the
/// boost manager to activate that label; extra arguments are ignored.
/// </summary>
public class ActivateBoostCommand : UnityCommand
{
	/// <summary>
	/// activate <boostLabel>
	/// </summary>
	public override string ExecuteMethod(string[] options)
	{
		if(options.Length == 0)
		{
			return "not enough arguments";
		}

		BoostProfile profile = ProfileManager.Instance.GetBoostProfile(options[0]);
		if(profile != null)
		{
			BoostManager.Instance.ActivateBoost(options[0]);
			return "Activating boost: " + options[0];
		}
		else
		{
			return "no boost of label: " + options[0];
		}
	}
}

/*
 * Console command that parses one integer and passes it unchanged to the game manager's kill-coin
 * change; no range or sign check is made, and extra arguments are ignored.
 */
using ObmeLor.Common;

public class AwardKillCoin : UnityCommand
{
	/// <summary>
	/// awardKillCoin <amount> add/remove killcoins
	/// </summary>
	public override string ExecuteMethod(string[] options)
	{
		if(options.Length < 1)
		{
			return "Expected one argument, received: " + options.Length;
		}
		
		int? amount = Parsers.ParseInt(options[0]);
		
		if(amount == null)
		{
			return "amount could not be parsed";
		}
		
		BBLGameManager.Instance.ChangeKillCoins(amount.Value);
		
		return "Awarded: " + amount + " kill coinz";
	}
}

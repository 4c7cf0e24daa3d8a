using ObmeLor.Common;
using ObmeLorEngine.Core.Console;


public class AddConsumable : UnityCommand
{
	/// <summary>
	/// usage: addconsumable <id label> <count>
	/// errors if usage is incorrect
	/// </summary>
	public override string ExecuteMethod(string[] options)
	{
		int count = 1;
		
		if(options.Length > 1)
		{
			// A non-numeric count makes Parsers.ParseInt return null, and .Value then throws;
			// counts of zero or less keep the default of 1.
			int cnt = Parsers.ParseInt(options[1]).Value;
			if(cnt > 0)
			{
				count = cnt;
			}
		}
		
		if(options.Length > 0)
		{
		}
		else
		{
			return "invalid input"; 
		}

		return "add user consumable " + options[0] + " (" + count + ")";
	}
}

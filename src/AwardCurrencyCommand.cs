using UnityEngine;
using ObmeLor.Common;

/// <summary>
/// Reports awarding the user with Currency
/// </summary>
public class AwardCurrencyCommand : UnityCommand
{
	private const string HUD_NAME ="HUD(Clone)";
    /// <summary>
	/// usage: awardCurrency <currencyType> <amount>
	/// </summary>
	public override string ExecuteMethod(string[] options)
	{
		if(options.Length != 2)
		{
			return "Options did not have enough elements, expected 2 was given " + options.Length;
		}
		
		int? type = Parsers.ParseInt(options[0]);
		
		if(type != null)
		{
			int? amount = Parsers.ParseInt(options[1]);
			
			if(amount != null)
			{	
			}
		}
		
		if(type == null)
		{
			return "Could not parse currency type " + options[0];
		}
		
		// Reached only once the type has parsed.
		return "Added " + options[1] + " of " + ((Enums.CurrencyType)type.Value).ToString();
	}
}

using System;

/// <summary>
/// Used to validate user receipt. 
/// ex: validate a in-game purchase receipt during verification process
/// </summary>
public abstract class NetworkReceiptValidator
{
	public abstract event Action ReceiptValidationSucceeded;
	public abstract event Action<string> ReceiptValidationFailed;
	/// <summary>
	/// Takes the receipt JSON and its signature; the result comes through the two events.
	/// </summary>
	public abstract void ValidateReceipt(string JsonReceipt, string signature);
}

/*
 * Adds Facebook account linking, with matching success and failure events, to the user-data
 * contract.
 */
using System;

public abstract class OwrNetworkUserDataProxy : NetworkUserDataProxy
{
	public abstract event Action LinkAccountWithFacebookSucceeded;
	public abstract event Action<string> LinkAccountWithFacebookFailed;

	public abstract void LinkAccountWithFacebook();
}

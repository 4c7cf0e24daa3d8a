/// <summary>
/// Makes a purchase.
/// Users MUST specify the game item profile label (NOT GameItemId) for the items they would like to purchase
///
/// ex : /makePurchase 1 premium_crash standard_treat 
/// </summary>
public class MakePurchaseCommand : UnityCommand
{
    /// <summary>
    /// makePurchase 
    /// 
    /// affects -- the user's inventory
    /// </summary>
    public override string ExecuteMethod(string[] options)
    {
        if(options.Length > 0)
        {
            string itemsPurchased = string.Empty;

            // Each option is sent as its own purchase; the reply means only that the requests were
            // made.
            for (int i = 0; i < options.Length; ++i)
            {
                InAppPurchaseManager.MakePurchase(options[i]);
                itemsPurchased += options[i] + " ";
            }

            return "Successfully tried to purchase " + itemsPurchased;
        }
        else
        {
            return "Must provide at least one product id to purchase";
        }
    }
}

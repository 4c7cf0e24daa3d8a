/*
 * Displays one redeem code and its description, writing both strings into the two serialized Text
 * labels when Populate is called.
 */
using UnityEngine;
using UnityEngine.UI;

public class RedeemPlate : MonoBehaviour
{
	#region Private const Variables
	
	#endregion
	#region Private SerializeFields	
	
	#endregion
	#region Private Variables
	[SerializeField]
	private Text _redeemCode;
	[SerializeField]
	private Text _description;
	#endregion
	#region Public Variables
	
	#endregion

	public void Populate(string code, string description)
	{
		_redeemCode.text = code;
		_description.text = description;
	}
}

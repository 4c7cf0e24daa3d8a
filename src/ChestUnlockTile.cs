using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Chest unlock tile that shows the item type and turns on one rarity marker.
/// </summary>
public class ChestUnlockTile : MonoBehaviour
{
	#region Const 

	private const string LOW_STRING = "low";
	private const string MEDIUM_STRING = "medium";
	private const string HIGH_STRING = "high";

	#endregion

	#region Fields 

	[SerializeField]
	private GameObject _lowGameObject;
	[SerializeField]
	private GameObject _mediumGameObject;
	[SerializeField]
	private GameObject _highGameObject;

	[SerializeField]
	private Text _itemTypeLabel;

	#endregion

	#region Methods 
	// Public Methods 

	/// <summary>
	/// Populates the specified tile with the _itemType and _itemRarity
	/// </summary>
	/// <param name="type">_itemType of the unlocked item</param>
	/// <param name="rarity">_itemRarity of the unlocked item</param>
	public void Populate(string type, string rarity)
	{
		_itemTypeLabel.text = type;
		
		// Only matches the exact lowercase strings. Any other rarity leaves every marker as it
		// was, and a marker turned on earlier is never turned off here.
		if (rarity == LOW_STRING)
		{ _lowGameObject.TrySetActive(true); }
		else if (rarity == MEDIUM_STRING)
		{ _mediumGameObject.TrySetActive(true); }
		else if (rarity == HIGH_STRING)
		{ _highGameObject.TrySetActive(true); }
	}

	#endregion
}

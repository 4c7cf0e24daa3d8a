/*
 * Fills one award slot with a name, an icon loaded by path at scale 1, and a quantity label.
 */
using UnityEngine;
using UnityEngine.UI;

public class GenericAwardIcon : MonoBehaviour 
{
	#region Fields 

	[SerializeField]
	private UIIcon _guiIcon;
	[SerializeField]
	private Text _nameLabel;
	[SerializeField]
	private Text _quantityLabel;

	#endregion

	#region Methods

	public void SetInfo(string name, string iconName, int quantity)
	{
		_nameLabel.text = name;
		// A quantity of 3 shows as x3.
		_quantityLabel.text = "x" + quantity;
		_guiIcon.CreateIcon(iconName, 1f);
	}

	#endregion
}

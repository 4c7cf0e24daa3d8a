/*
 * Each time it is enabled, shows the weapon class at a fixed index for the current player's
 * champion, or deactivates its object when the champion has too few classes.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


/// <summary>
/// Displays the weapon class at the specified index for the current player
/// </summary>
public class UIWeaponClassLabelAtIndexDisplayer : ChampionProfileHandler
{
	[SerializeField]
	private Text _weaponClassLabel;
	[SerializeField]
	private int _indexOfWeaponClass;

	private void OnEnable()
	{
		ChampionProfile currentProfile = LoadoutManager.Instance.GetCurrentPlayerProfile();
		HandleChampionProfile(currentProfile);
	}

	public override void HandleChampionProfile(ChampionProfile championProfile)
	{
		List<Enums.WeaponClass> classesForChampion = ProfileManager.Instance.WeaponClassesByChampion[championProfile.ChampionOwner];
		// With index 2 and two classes the count check fails and TrySetActive(false) is called on
		// the object.
		if (classesForChampion.Count > _indexOfWeaponClass)
			_weaponClassLabel.text = classesForChampion[_indexOfWeaponClass].ToString();
		else
			gameObject.TrySetActive(false);

	}
}

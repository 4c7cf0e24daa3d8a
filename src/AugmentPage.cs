/*
 * Keeps a named page of character and weapon augments, each list holding at most four slots, where
 * null marks an empty slot. Adding goes through AddAugment. Removing nulls a slot instead of
 * shrinking the list, so other positions keep their index, and the apply, reset and summary calls
 * skip the nulls. Serialize writes the name and each list's item ids as delimited text. Populate
 * reads that text back, turning each label into a profile through ProfileManager and appending it
 * through the same add path.
 */
using System;
using System.Collections.Generic;
using ObmeLor.Common;

public class AugmentPage
{
	private const string NAME_TAG = "Name";
	private const string CHARACTER_TAG = "Character";
	private const string WEAPON_TAG = "Weapon";

	private const char OBJECT_DELIMITER = '|';  // items seperater (eg. Name-Value | Name-Value)
	private const char PROPERTY_DELIMITER = '-'; // Name-Value
	private const char LIST_DELIMITER = ',';  // Name1,Name2,Name3,Name4

	private const int MAX_CHARACTER_AUGMENTS = 4;
	private const int MAX_WEAPON_AUGMENTS = 4;

	private const int AUGMENT_INDEX_NOT_SPECIFIED = -1;

	/// <summary>
	/// Matches AddCharacterAugment and AddWeaponAugment so ParseLabels can fill either list.
	/// </summary>
	private delegate bool AddAugmentDelegate(AugmentProfile profile, int index);

	private List<AugmentProfile> _characterAugments;

	public List<AugmentProfile> CharacterAugments
	{
		get { return _characterAugments; }
	}

	private List<AugmentProfile> _weaponAugments;

	public List<AugmentProfile> WeaponAugments
	{
		get { return _weaponAugments; }
	}
    
	public string Name { get; set; }

	public AugmentPage()
	{
		_characterAugments = new List<AugmentProfile>();
		_weaponAugments = new List<AugmentProfile>();
		Name = string.Empty;
	}

	public AugmentPage(string pageName) : this()
	{
		Name = pageName;
	}

	public bool AddCharacterAugment(AugmentProfile profile, int index = -1)
	{
		return AddAugment(profile, index, _characterAugments, MAX_CHARACTER_AUGMENTS);
	}

	public bool AddWeaponAugment(AugmentProfile profile, int index = -1)
	{
		return AddAugment(profile, index, _weaponAugments, MAX_WEAPON_AUGMENTS);
	}

	/// <summary>
	/// A negative index appends when there is room, or else fills the first null slot, cloning a
	/// profile already in the list so each slot holds its own instance. An index inside the list
	/// overwrites that slot. An index below
	/// maxAmount pads with nulls up to the index, so index 2 on an empty list gives [null, null,
	/// profile]. Otherwise nothing is added and false is returned.
	/// </summary>
	private bool AddAugment(AugmentProfile profile, int index, List<AugmentProfile> augmentList, int maxAmount)
	{
		bool added = false;

		if (index <= AUGMENT_INDEX_NOT_SPECIFIED)
		{
            int freeSlot = augmentList.IndexOf(null);
            if (augmentList.Count < maxAmount || freeSlot >= 0)
            {
                if (augmentList.Contains(profile))
                {
                    profile = new AugmentProfile(profile);
                }

                if (augmentList.Count < maxAmount)
                {
                    augmentList.Add(profile);
                }
                else
                {
                    augmentList[freeSlot] = profile;
                }
                added = true;
            }
		}
		else if (index < augmentList.Count)
		{
			augmentList[index] = profile;
			added = true;
		}
		else if (index < maxAmount)
		{
			var amountToAdd = index - augmentList.Count;
			for (var i = 0; i < amountToAdd; i++)
			{
				augmentList.Add(null);
			}

			augmentList.Add(profile);
			added = true;
		}

		return added;
	}

	public bool RemoveCharacterAugment(AugmentProfile profile, int index = -1)
	{
		return RemoveAugmentFromList(_characterAugments, profile, index);
	}

	public bool RemoveWeaponAugment(AugmentProfile profile, int index = -1)
	{
		return RemoveAugmentFromList(_weaponAugments, profile, index);
	}

	/// <summary>
	/// Clears the slot to null rather than removing it, so augments after it keep their positions.
	/// An index is only trusted when it lies in the list and its slot is empty or holds the same
	/// GameItemId; otherwise the first slot with a matching GameItemId is searched for. Returns
	/// false for a null list or profile, or when no match is found.
	/// </summary>
	public bool RemoveAugmentFromList(List<AugmentProfile> listToRemoveFrom, AugmentProfile profile, int index = -1)
	{
		if(listToRemoveFrom == null || profile == null)
		{
			return false;
		}

		// Check that the passed list index and the profile passed match
		if (index >= listToRemoveFrom.Count || (index > AUGMENT_INDEX_NOT_SPECIFIED && listToRemoveFrom[index] != null && listToRemoveFrom[index].GameItemId != profile.GameItemId))
		{
			index = AUGMENT_INDEX_NOT_SPECIFIED;
		}

		if(index < 0)
		{
			index = listToRemoveFrom.FindIndex(obj => (obj != null && profile.GameItemId == obj.GameItemId));
		}

		if (index > AUGMENT_INDEX_NOT_SPECIFIED)
		{
			listToRemoveFrom[index] = null;
			return true;
		}

		return false;
	}

	/// <summary>
	/// Null slots left by padding or removal are skipped in both lists.
	/// </summary>
	public void ApplyAugments()
	{
		foreach(AugmentProfile augmentProfile in _characterAugments)
		{
			if (augmentProfile != null)
			{
				augmentProfile.ApplyAugments();
			}
		}

		foreach(AugmentProfile augmentProfile in _weaponAugments)
		{
			if (augmentProfile != null)
			{
				augmentProfile.ApplyAugments();
			}
		}
	}

	/// <summary>
	/// Null slots are skipped, so slot positions are not kept, and Populate re-adds the ids by
	/// appending. The name is written as is, so a name containing a delimiter does not read back.
	/// </summary>
	public string Serialize()
	{
		string json = string.Empty;

		json += NAME_TAG + PROPERTY_DELIMITER;
		json += Name + OBJECT_DELIMITER;

		json += CHARACTER_TAG + PROPERTY_DELIMITER;
		foreach(AugmentProfile augmentProfile in _characterAugments)
		{
			if (augmentProfile != null)
			{
				json += augmentProfile.GameItemId + LIST_DELIMITER;
			}
		}
		json += OBJECT_DELIMITER;

		json += WEAPON_TAG + PROPERTY_DELIMITER;
		foreach (AugmentProfile augmentProfile in _weaponAugments)
		{
			if (augmentProfile != null)
			{
				json += augmentProfile.GameItemId + LIST_DELIMITER;
			}
		}
		json += OBJECT_DELIMITER;

		return json;
	}

	/// <summary>
	/// Both lists go to the combination util as they are, null slots included. One line per
	/// non-null combined stat is written, each ending in a newline, and an empty string comes back
	/// when there are none.
	/// </summary>
	public string GetAugmentsSummary()
	{
		List<AugmentProfile> allAugments = new List<AugmentProfile>();

		if (_characterAugments != null)
		{
			allAugments.AddRange(_characterAugments);
		}

		if (_weaponAugments != null)
		{
			allAugments.AddRange(_weaponAugments);
		}

		List<AugmentStat> augmentStatList = AugmentStatCombinationUtil.CreateCombinedStatList(allAugments);
		string augmentStatSummaryValue = String.Empty;

		foreach (var augmentStat in augmentStatList)
		{
			if (augmentStat != null)
			{
				augmentStatSummaryValue += ObmeLorStringUtils.AugmentStats.GetAugmentStatStringWithDescription(
					augmentStat) + "\n";
			}
		}

		return augmentStatSummaryValue;
	}

	/// <summary>
	/// Splits on '|' and then each piece on '-'. Only pieces with exactly two parts are read, which
	/// skips the empty piece after the final '|'. The lists are not cleared first, so parsed
	/// augments are added after any existing ones and stop once a list has four entries and no null
	/// slot.
	/// </summary>
	public void Populate(string json)
	{
		string[] objects = json.Split(OBJECT_DELIMITER);

		foreach (string item in objects)
		{
			string[] nameValuePair = item.Split(PROPERTY_DELIMITER);

			string[] augmentLabels = new string[0];

			if (nameValuePair.Length == 2)
			{
				switch (nameValuePair[0])
				{
					case NAME_TAG:
						Name = nameValuePair[1];
						break;

					case WEAPON_TAG:
						// The trailing comma yields an empty last label, which ParseLabels drops
						// when no profile is found for it.
						augmentLabels = nameValuePair[1].Split(LIST_DELIMITER);
						ParseLabels(augmentLabels, AddWeaponAugment);
						break;

					case CHARACTER_TAG:
						augmentLabels = nameValuePair[1].Split(LIST_DELIMITER);
						ParseLabels(augmentLabels, AddCharacterAugment);
						break;
				}
			}
		}
	}

	/// <summary>
	/// Passes the not-specified index so each profile takes the append or free-slot path, where a
	/// profile already in the list is cloned; add results are ignored.
	/// </summary>
	private void ParseLabels(string[] labelArray, AddAugmentDelegate addMethod)
	{
		foreach (string label in labelArray)
		{
			var augment = ProfileManager.Instance.GetAugmentProfile(label);

			if (augment != null)
			{
				addMethod(augment, AUGMENT_INDEX_NOT_SPECIFIED);
			}
		}
	}

	public void ResetAugments(bool didAbilityChange, bool resetAll)
	{
		foreach (var augment in _characterAugments)
		{
			if (augment != null)
			{
				augment.ResetAugments(didAbilityChange, resetAll);
			}
		}

		foreach (var augment in _weaponAugments)
		{
			if (augment != null)
			{
				augment.ResetAugments(didAbilityChange, resetAll);
			}
		}
	}
}

/*
 * Holds a status effect's type and its attribute values. A template is built from a game item, and
 * a weapon's string form names a loaded template by id and may override some of its values, giving
 * the weapon its own copy.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class StatusEffectProfile : BaseProfile
{
	public StatusEffectProfile()
	{
		Properties = new Dictionary<Enums.GameItemAttributeTypes, string>();
		StatusEffectType = Enums.StatusEffectTypes.None;
	}

	public StatusEffectProfile(GameItem gameItem)
	{
		LoadBaseProfile(gameItem);
		// The game item id must be a StatusEffectTypes name or Enum.Parse throws, and a repeated
		// attribute type makes Properties.Add throw.
		StatusEffectType = (Enums.StatusEffectTypes)Enum.Parse(typeof(Enums.StatusEffectTypes), gameItem.GameItemId);
		Properties = new Dictionary<Enums.GameItemAttributeTypes, string>();
		foreach (GameItemAttribute att in gameItem.Attributes)
		{
			Enums.GameItemAttributeTypes key = att.GameItemAttributeType;
			Properties.Add(key, att.Value);
		}
	}

	public StatusEffectProfile(string parameters)
	{
		var dataArray = parameters.Split(Constants.PlayFabConstants.ATTRIBUTE_DELIMITER);
		var profile = ProfileManager.Instance.GetStatusEffect(dataArray[0]);
		if (profile != null)
		{
			StatusEffectType = profile.StatusEffectType;
			Properties = new Dictionary<Enums.GameItemAttributeTypes, string>();
			// Copies the template's values so the overrides below leave the shared template
			// unchanged.
			foreach (var pair in profile.Properties)
			{
				Properties.Add(pair.Key, pair.Value);
			}

			Populate(dataArray);
		}
		else
		{
			UnityEngine.Debug.LogWarning("Status effect not found: " + dataArray[0]);
		}
	}

	public Dictionary<Enums.GameItemAttributeTypes, string> Properties { get; private set; }
	public Enums.StatusEffectTypes StatusEffectType { get; set; }
	
	/// <summary>
	/// Field 0 is the template id and is skipped; each later field is a key and a value split by
	/// the tertiary delimiter, and a key already present is overwritten.
	/// </summary>
	private void Populate(string[] values)
	{
		if (values.Length >= 2)
		{
			for (int i = 1; i < values.Length; i++)
			{
				var pair = values[i].Split(Constants.PlayFabConstants.TERTIARY_ATTRIBUTE_DELIMITER);
				var key = (Enums.GameItemAttributeTypes)System.Enum.Parse(typeof(Enums.GameItemAttributeTypes), pair[0]);
				if (Properties.ContainsKey(key))
				{
					Properties[key] = pair[1];
				}
				else
				{
					Properties.Add(key, pair[1]);
				}
			}
		}
	}
}

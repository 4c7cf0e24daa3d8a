/*
 * Describes a champion skin: the prefab it uses and the champions allowed to wear it, read from a
 * game item's PrefabName and Owner attributes.
 */
using System;

public class SkinProfile : ChampionSpecificProfile
{
	public SkinProfile()
	{
		Name = "skin";
        SkinPrefabName = string.Empty;

		_championOwners.Add(Enums.ChampionType.oliver);
		Type = Enums.EntityType.CharacterSkin;
	}

	public SkinProfile(GameItem gameItem) : this()
	{
		LoadBaseProfile(gameItem);
		// Drops the default owner set by this(), so only the item's Owner attributes count and an
		// item with none ends with no owners; Enum.Parse throws on an unknown champion name.
		_championOwners.Clear();
		foreach (var attribute in gameItem.Attributes)
		{
			switch (attribute.GameItemAttributeType)
			{
				case Enums.GameItemAttributeTypes.PrefabName:
					SkinPrefabName = attribute.Value;
					break;
				case Enums.GameItemAttributeTypes.Owner:
					_championOwners.Add((Enums.ChampionType)(Enum.Parse(typeof(Enums.ChampionType), attribute.Value)));
					break;
			}
		}
	}

    public string SkinPrefabName { get; set; }

	public override string ToString()
	{
		return string.Format("[SkinProfile: SkinPrefabName={0}, CharacterOwnerType={1}]", SkinPrefabName,  ChampionOwner);
	}
}

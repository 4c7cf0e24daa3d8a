/// <summary>
/// Loads the base profile from a game item, then stores its PrefabName attribute value as
/// AnnouncerPackPrefabName; other attribute types are ignored.
/// </summary>
public class AnnouncerProfile : BaseProfile
{
	public AnnouncerProfile(GameItem gameItem)
	{
		this.LoadBaseProfile(gameItem);
		foreach(GameItemAttribute gia in gameItem.Attributes)
		{
			switch (gia.GameItemAttributeType)
			{
				case Enums.GameItemAttributeTypes.PrefabName:
				{
					this.AnnouncerPackPrefabName = gia.Value;
					break;
				}
			}
		}
	}
	
	public string AnnouncerPackPrefabName
	{
		get;
		set;
	}
}

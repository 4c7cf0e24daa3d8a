/*
 * Profile for an augment page, given a fixed default name and description that LoadBaseProfile
 * overwrites when built from a GameItem.
 */
using System;

public class AugmentPageProfile : BaseProfile
{
    public AugmentPageProfile()
    {
        GameItemId = String.Empty;
        Name = "Augment Page";
        Description = "A Page that holds Augments.";

        Type = Enums.EntityType.AugmentPage;
        
    }

    public AugmentPageProfile(GameItem gameItem) : this()
    {
        LoadBaseProfile(gameItem);
    }

}

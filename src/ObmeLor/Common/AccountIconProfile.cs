/*
 * Profile for an account icon, seeded with a default id and icon name.
 */
using System;
using ObmeLor.Common;

namespace ObmeLor.Common
{
    public class AccountIconProfile : BaseProfile
    {
		private const string DEFAULT_ICON_ID =	"oliverStareIcon";
		private const string DEFAULT_ICON_NAME =	"oliverStare_Icon";

        public AccountIconProfile()
        {
            GameItemId = DEFAULT_ICON_ID; 
            Name = "Icon";
            Type = global::Enums.EntityType.AccountIcon; 	
            IconName = DEFAULT_ICON_NAME; 
        }

        /// <summary>
        /// LoadBaseProfile resets IconName to 'Default' unless the item carries an IconName
        /// attribute.
        /// </summary>
        public AccountIconProfile(GameItem gameItem) : this()
        {
            LoadBaseProfile(gameItem);
        }
    }
}

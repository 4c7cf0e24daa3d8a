/*
 * Holds an ability's tier, owning champions and remaining attributes, built either from a GameItem
 * or from a given attribute list. ProcessProperties must run after Properties is filled to build
 * the PropertyValues lookup, which every constructor leaves empty.
 */
using System;
using System.Collections.Generic;

public class AbilityProfile : ChampionSpecificProfile
    {
        public AbilityProfile()
        {
            Type = Enums.EntityType.Ability;
            PropertyValues = new Dictionary<Enums.GameItemAttributeTypes, string>();
            Properties = new List<GameItemAttribute>();
        }

        public AbilityProfile(List<GameItemAttribute> properties)
        {
            Type = Enums.EntityType.Ability;
            PropertyValues = new Dictionary<Enums.GameItemAttributeTypes, string>();
            Properties = properties;
        }

        /// <summary>
        /// Owner attributes go to the inherited champion owner list and Tier is parsed. Every other
        /// attribute stays in Properties, including the icon name and level requirement.
        /// LoadBaseProfile then fills the shared base fields but leaves Type as Ability. Enum.Parse
        /// and int.Parse throw on values that do not match.
        /// </summary>
        public AbilityProfile(GameItem gameItem)
        {

            Type = Enums.EntityType.Ability;
            PropertyValues = new Dictionary<Enums.GameItemAttributeTypes, string>();
            Properties = new List<GameItemAttribute>();

            foreach (GameItemAttribute gia in gameItem.Attributes)
            {
                if (gia.GameItemAttributeType == Enums.GameItemAttributeTypes.Owner)
                {
                    _championOwners.Add((Enums.ChampionType)Enum.Parse(typeof(Enums.ChampionType), gia.Value));
                }
                else if (gia.GameItemAttributeType == Enums.GameItemAttributeTypes.Tier)
                {
                    Tier = int.Parse(gia.Value);
                }
                else
                {
                    Properties.Add(gia);
                }
            }

            LoadBaseProfile(gameItem);
        }

        public List<GameItemAttribute> Properties { get; set; }

        public Dictionary<Enums.GameItemAttributeTypes, string> PropertyValues { get; set; }

        public int Tier { get; set; }

        /// <summary>
        /// Rebuilds PropertyValues from Properties and keeps the first value for each attribute
        /// type. For example, Damage '5' followed by Damage '7' keeps '5' and logs a warning for
        /// the second.
        /// </summary>
        public void ProcessProperties()
        {
            PropertyValues = new Dictionary<Enums.GameItemAttributeTypes, string>();
            PropertyValues.Clear();

            foreach (GameItemAttribute gameItemAttribute in Properties)
            {

                if (PropertyValues.ContainsKey(gameItemAttribute.GameItemAttributeType) == false)
                {
                    PropertyValues.Add(gameItemAttribute.GameItemAttributeType, gameItemAttribute.Value);
                }
                else
                {
                    Logger.Warning("Ability " + GameItemId + " had duplicate property: " + gameItemAttribute.GameItemAttributeType);
                }
            }
        }

    }

/*
 * Keeps the champion types a profile belongs to in a protected list that subclasses fill; readers
 * get a copy of it or its first entry.
 */
using System.Collections;
using System.Collections.Generic;

public class ChampionSpecificProfile : BaseProfile
{
    protected List<Enums.ChampionType> _championOwners = new List<Enums.ChampionType>();

    public ChampionSpecificProfile() { }

    public IEnumerable<Enums.ChampionType> ChampionOwners 
    {
        get { return new List<Enums.ChampionType>(_championOwners); }
    }

    public Enums.ChampionType ChampionOwner { get { return _championOwners[0]; } }
}//End of Class ChampionSpecificProfile

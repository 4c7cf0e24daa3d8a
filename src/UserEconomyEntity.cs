using Enums;
using UnityEngine;

/// <summary>
/// <si>
/// This Entity is used to represent a row in the user economy table. This class contains
/// all the data corresponding to a user's currency.
/// </si>
/// </summary>
public class UserEconomyEntity : BaseEntity {
    
    public UserEconomyEntity() { 
        _isSerialRequired = true;
    }
    public int GameId { get; set; }

    /// <summary>
    /// Amounts are plain ints. Nothing here keeps them non-negative.
    /// </summary>
    public int SoftCurrency { get; set; }

    public int HardCurrency { get; set; }
}

/*
 * Shows the value of the armor's first cost entry, or clears the text when the armor has no cost.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Linq;

public class UIArmorCostDisplayer : ArmorProfileHandler
{
    #region private variables
    [SerializeField] Text _armorCost;
    #endregion

    #region public methods
    public override void HandleArmorProfile(ArmorProfile armorProfile)
    {
        if(armorProfile.HasCost)
            _armorCost.text = (armorProfile.Cost.FirstOrDefault()).Value.ToString();
        else
            _armorCost.text = string.Empty;
    }
    #endregion
}

using UnityEngine;

/// <summary>
/// Creates the weapon levels popup.
/// </summary>
public class WeaponLevels : UnityCommand
{
    public override string ExecuteMethod(string[] options)
    {
        // Each call adds another popup component; each one closes by destroying only itself.
        this.gameObject.AddComponent<WeaponLevelsPopup>();
        return "Popup created";
    }
}

/*
 * Shows a single weapon: CreateWeapon builds it through GameObjectManager as the display object at
 * the anchor, and CenterWeapon recenters the current weapon model on its mesh bounds.
 */
using UnityEngine;

public class WeaponDisplayer : ObjectDisplayer
{
    private WeaponModel _currentWeaponModel;

    public void CreateWeapon(WeaponProfile profile)
    {
        if (profile != null)
        {
            GameObject go = GameObjectManager.Instance.CreateWeapon(profile);
            if (go != null)
            {
                this.SetupDisplayGameObject(go, Vector3.zero);
                _currentWeaponModel = go.GetComponent<WeaponModel>();
            }
        }

        // Runs even for a null profile, recentering the previous weapon model.
        this.CenterWeapon();
    }

    public void CenterWeapon()
    {
        if (_currentWeaponModel != null)
        {
            ObjectDisplayer.CenterGameObject(_currentWeaponModel.gameObject);
        }
    }
}

/*
 * Shows a popup naming the weapon an item upgrades to, with a 3D preview of it.
 * CreateWeaponDisplay spawns the popup prefab on top of the main canvas and hands the names to
 * Initialize. Initialize sets the label, instantiates the weapon prefab from Weapons/ and a
 * separate display object, and places the weapon inside that display through ObjectDisplayer.
 * DestroyDisplay removes the display object and then the popup itself.
 */
using UnityEngine;
using UnityEngine.UI;

public class DisplayWeaponPopup : MonoBehaviour
{
    private const string PREFAB_NAME = "33.x_Popup_VisualChange";
    private const string WEAPON_NAME_TITLE = "Upgrades to: ";

    [SerializeField] private Text _weaponName;

    /// <summary>
    /// This is created with a plain Instantiate call and has no parent, so it is not destroyed with
    /// the popup and DestroyDisplay destroys it explicitly.
    /// </summary>
    private GameObject _weaponDisplay;

    /// <summary>
    /// Returns silently if the popup prefab cannot be loaded, if the spawner returns nothing, or if
    /// the spawned object lacks this component.
    /// </summary>
    public static void CreateWeaponDisplay(string weaponName, string weaponPrefabName, GameObject weaponDisplayPrefab)
    {
        var popUpPrefab = ObmeLorResources.Instance.Load("GUI/" + PREFAB_NAME) as GameObject;
        if (popUpPrefab != null)
        {
            var popUpObject = UIElementSpawner.CreateElementRenderedOnTop(popUpPrefab, UICanvasType.Main);
            if (popUpObject == null) return;
            var displayWeaponPopup = popUpObject.GetComponent<DisplayWeaponPopup>();
            if (displayWeaponPopup == null) return;
            displayWeaponPopup.Initialize(weaponName, weaponPrefabName, weaponDisplayPrefab);
        }
    }

    private void Initialize(string weaponName, string weaponPrefabName, GameObject weaponDisplayPrefab)
    {
        _weaponName.text = WEAPON_NAME_TITLE + weaponName;
        var weaponObject = ObmeLorResources.Instance.Load("Weapons/" + weaponPrefabName);
        if (weaponObject != null)
        {
            var weaponDisplayObject = Instantiate(weaponObject) as GameObject;
            _weaponDisplay = Instantiate(weaponDisplayPrefab);
            if (weaponDisplayObject != null && _weaponDisplay != null)
            {
                var objectDisplayer = _weaponDisplay.GetComponent<ObjectDisplayer>();
                if (objectDisplayer != null)
                {
                    objectDisplayer.SetupDisplayGameObject(weaponDisplayObject, Vector3.zero);
                    ObjectDisplayer.CenterGameObject(weaponDisplayObject);
                    // The scale is forced back to one after the display setup and centering.
                    weaponDisplayObject.transform.localScale = Vector3.one;
                }
            }
        }
    }

    private void DestroyDisplay()
    {
        DestroyObject(_weaponDisplay);
        Destroy(gameObject);
    }
}

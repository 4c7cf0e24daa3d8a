/*
 * Runtime on-screen tool for assembling a weapon: Awake loads weapon and projectile prefabs from
 * Resources, the category buttons pick which side panel OnGUI draws, and each panel writes the
 * user's picks or typed text into fields. Pressing Create parses those strings into a
 * WeaponProfile and equips it on the EquipmentController of this same GameObject. The J key hides
 * or shows the whole interface.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class WeaponEditor : MonoBehaviour
{
    /// <summary>
    /// Signature of the side panel methods stored in DisplaySideBar.
    /// </summary>
    private delegate void GuiSideBar();

    /// <summary>
    /// Folders under Resources passed to Resources.LoadAll in Awake.
    /// </summary>
    private const string PATH_TO_WEAPONS = "Weapons";
    private const string PATH_TO_PROJECTILES = "Projectiles";

    // ----------------------------------------------
    // Category Options
    // ----------------------------------------------
    private enum WeaponCategoryType
    {
        /// <summary>
        /// DisplayCategories casts loop indices back to this enum, so the values must stay implicit
        /// and contiguous from zero.
        /// </summary>
        None,
        Model,
        Projectile,
        FireType,
        DamageType,
        /// <summary>
        /// This category gets a button but has no case in the switch, so clicking it keeps the
        /// current panel.
        /// </summary>
        MuzzleFlashEffect
    }

    private WeaponCategoryType _categoryType;
    /// <summary>
    /// Null until the first category click, so OnGUI draws no side panel at start.
    /// </summary>
    private GuiSideBar DisplaySideBar;
    /// <summary>
    /// Counts of enum names, cached in Awake to size the scroll views and button loops.
    /// </summary>
    private int _numberOfCategories;
    private int _numberOfFireTypes;
    private int _numberOfDamageTypes;
    private static WeaponEditor _instance;

    /// <summary>
    /// One scroll position is shared by all side panels, so switching panels keeps the previous
    /// offset.
    /// </summary>
    private Vector2 _categoryScrollPosition;
    private Vector2 _sideBarScrollPosition;

    private WeaponProfile _weaponProfile;

    private List<GameObject> _weaponPrefabs = new List<GameObject>();
    private List<GameObject> _projectilePrefabs = new List<GameObject>();

    /// <summary>
    /// Raw text field contents; an empty string fails TryParse, so Create does nothing until each
    /// of these fields holds a number.
    /// </summary>
    private string _fireRateString = string.Empty;
    private string _ammoCapacityString = string.Empty;
    private string _damageString = string.Empty;
    /// <summary>
    /// Burst fields start at "0" so they parse even when the fire type hides them.
    /// </summary>
    private string _burstCountString = "0";
    private string _burstFireRateString = "0";
    private string _reloadTimeString = string.Empty;
    private string _timeToLiveString = string.Empty;
    private string _projectileSpeedString = string.Empty;

    /// <summary>
    /// Start at each enum's zero value; the fire type decides whether the burst fields appear.
    /// </summary>
    private Enums.WeaponFireType _selectedFireType;
    private Enums.DamageElement _selectedDamageType;
    private bool _showEditor = true;

    private string _selectedWeaponName = string.Empty;
    private string _selectedProjectileName = string.Empty;

    /// <summary>
    /// Creates a GameObject with this component on first access if none exists; AddComponent runs
    /// Awake at once, which sets _instance and loads the prefabs.
    /// </summary>
    public static WeaponEditor Instance
    {
        get
        {
            if (_instance == null)
            {
                GameObject singleton = new GameObject("WeaponEditor");
                _instance = singleton.AddComponent<WeaponEditor>();
            }

            return _instance;
        }
    }

    private void Awake()
    {
        // Each Awake overwrites the instance, so the most recently awakened editor is the one
        // Instance returns.
        _instance = this;
        // LoadAll filtered by typeof(GameObject) returns only GameObject assets, so the casts
        // below hold.
        var weaponPrefabs = Resources.LoadAll(PATH_TO_WEAPONS, typeof(GameObject));

        foreach (UnityEngine.Object prefab in weaponPrefabs)
        {
            _weaponPrefabs.Add((GameObject)prefab);
        }

        var projectilePrefabs = Resources.LoadAll(PATH_TO_PROJECTILES, typeof(GameObject));

        foreach (UnityEngine.Object pf in projectilePrefabs)
        {
            _projectilePrefabs.Add((GameObject)pf);
        }

        _numberOfCategories = Enum.GetNames(typeof(WeaponCategoryType)).Length;
        _numberOfFireTypes = Enum.GetNames(typeof(Enums.WeaponFireType)).Length;
        _numberOfDamageTypes = Enum.GetNames(typeof(Enums.DamageElement)).Length;
    }

    private void OnGUI()
    {
        // OnGUI can run several times a frame; categories draw first so a click there swaps the
        // panel drawn just after.
        if (_showEditor)
        {
            DisplayCategories();

            if (DisplaySideBar != null)
            {
                DisplaySideBar();
            }

            // Sits at y 420, just under the category view that ends at 100 + 300 = 400.
            if (GUI.Button(new Rect(10, 420, 150, 50), "Create"))
            {
                CreateWeapon();
            }
        }
    }

    private void CreateWeapon()
    {
        float fireRate;
        int ammoCapacity;
        float damage;
        int burstCount;
        float burstFireRate;
        float reloadTime;
        float timeToLive;
        float projectileSpeed;

        bool fireRateSuccess = float.TryParse(_fireRateString, out fireRate);
        bool ammoCapacitySuccess = int.TryParse(_ammoCapacityString, out ammoCapacity);
        bool damageSuccess = float.TryParse(_damageString, out damage);
        bool burstCountSuccess = int.TryParse(_burstCountString, out burstCount);
        bool burstFireRateSuccess = float.TryParse(_burstFireRateString, out burstFireRate);
        bool reloadTimeSuccess = float.TryParse(_reloadTimeString, out reloadTime);
        bool timeToLiveSuccess = float.TryParse(_timeToLiveString, out timeToLive);
        bool projectileSpeedSuccess = float.TryParse(_projectileSpeedString, out projectileSpeed);

        // All eight strings must parse; if any fails, nothing is built or equipped and no message
        // is shown.
        if (fireRateSuccess && ammoCapacitySuccess && damageSuccess && burstCountSuccess &&
            burstFireRateSuccess && reloadTimeSuccess && timeToLiveSuccess && projectileSpeedSuccess)
        {
            _weaponProfile = new WeaponProfile();
            // Names, not prefab references, identify the weapon and projectile in the profile.
            _weaponProfile.WeaponPrefabName = _selectedWeaponName;
            _weaponProfile.ProjectilePrefabName = _selectedProjectileName;
            _weaponProfile.ProjectileDamageType = _selectedDamageType;
            _weaponProfile.FireType = _selectedFireType;
            _weaponProfile.FireRate = fireRate;
            _weaponProfile.AmmoCapacity = ammoCapacity;
            _weaponProfile.Damage = damage;
            _weaponProfile.BurstCount = burstCount;
            _weaponProfile.ReloadTime = reloadTime;
            _weaponProfile.TimeToLive = timeToLive;
            _weaponProfile.ProjectileSpeed = projectileSpeed;

            GetComponent<EquipmentController>().CurrentWeapon.Equip(_weaponProfile);
        }
    }

    private void DisplayCategories()
    {
        // Content height is 60 per category, a 50-pixel button plus a 10 gap; six categories give
        // 360, taller than the 300 view, so it scrolls.
        _categoryScrollPosition = GUI.BeginScrollView(new Rect(10, 100, 200, 300), _categoryScrollPosition, new Rect(0, 0, 150, _numberOfCategories * (60)));

        for (int i = 0; i < _numberOfCategories; i++)
        {
            if (GUI.Button(new Rect(0, i * 60, 150, 50), ((WeaponCategoryType)i).ToString()))
            {
                switch ((WeaponCategoryType)i)
                {
                    case WeaponCategoryType.None:
                        DisplaySideBar = DisplayNone;
                        break;
                    case WeaponCategoryType.Model:
                        DisplaySideBar = DisplayWeaponModels;
                        break;
                    case WeaponCategoryType.Projectile:
                        DisplaySideBar = DisplayProjectileModels;
                        break;
                    case WeaponCategoryType.FireType:
                        DisplaySideBar = DisplayFireTypes;
                        break;
                    case WeaponCategoryType.DamageType:
                        DisplaySideBar = DisplayDamageTypes;
                        break;
                }
            }
        }
        GUI.EndScrollView();
    }

    private void DisplayNone()
    {
        // Stats form: the fixed 500 content height leaves room for the burst fields, whose last
        // box ends at 450 + 25 = 475.
        _sideBarScrollPosition = GUI.BeginScrollView(new Rect(220, 100, 300, 300), _sideBarScrollPosition, new Rect(0, 0, 150, 500));

        GUI.Label(new Rect(0, 0, 100, 25), "Fire Rate");
        _fireRateString = GUI.TextField(new Rect(0, 30, 150, 25), _fireRateString);

        GUI.Label(new Rect(0, 60, 100, 25), "Damage");
        _damageString = GUI.TextField(new Rect(0, 90, 150, 25), _damageString);

        GUI.Label(new Rect(0, 120, 100, 25), "Ammo Capacity");
        _ammoCapacityString = GUI.TextField(new Rect(0, 150, 150, 25), _ammoCapacityString);

        GUI.Label(new Rect(0, 180, 100, 25), "Reload Time");
        _reloadTimeString = GUI.TextField(new Rect(0, 210, 150, 25), _reloadTimeString);

        GUI.Label(new Rect(0, 240, 100, 25), "Time To Live");
        _timeToLiveString = GUI.TextField(new Rect(0, 270, 150, 25), _timeToLiveString);

        GUI.Label(new Rect(0, 300, 100, 25), "Projectile Speed");
        _projectileSpeedString = GUI.TextField(new Rect(0, 330, 150, 25), _projectileSpeedString);

        // When burst is not selected the burst boxes are hidden but their strings keep their last
        // values.
        if (_selectedFireType == Enums.WeaponFireType.Burst)
        {
            GUI.Label(new Rect(0, 360, 100, 25), "Burst Count");
            _burstCountString = GUI.TextField(new Rect(0, 390, 150, 25), _burstCountString);
            GUI.Label(new Rect(0, 420, 100, 25), "Burst Rate");
            _burstFireRateString = GUI.TextField(new Rect(0, 450, 150, 25), _burstFireRateString);
        }

        GUI.EndScrollView();
    }

    private void DisplayWeaponModels()
    {
        // Lists every loaded weapon prefab as a button; clicking one stores its name for
        // CreateWeapon.
        _sideBarScrollPosition = GUI.BeginScrollView(new Rect(220, 100, 200, 300), _sideBarScrollPosition, new Rect(0, 0, 150, _weaponPrefabs.Count * (60)));

        for (int i = 0; i < _weaponPrefabs.Count; i++)
        {
            if (GUI.Button(new Rect(0, i * 60, 150, 50), _weaponPrefabs[i].name))
            {
                _selectedWeaponName = _weaponPrefabs[i].name;
            }
        }
        GUI.EndScrollView();
    }

    private void DisplayProjectileModels()
    {
        _sideBarScrollPosition = GUI.BeginScrollView(new Rect(220, 100, 200, 300), _sideBarScrollPosition, new Rect(0, 0, 150, _projectilePrefabs.Count * (60)));

        for (int i = 0; i < _projectilePrefabs.Count; i++)
        {
            if (GUI.Button(new Rect(0, i * 60, 150, 50), _projectilePrefabs[i].name))
            {
                _selectedProjectileName = _projectilePrefabs[i].name;
            }
        }
        GUI.EndScrollView();
    }

    private void DisplayFireTypes()
    {
        _sideBarScrollPosition = GUI.BeginScrollView(new Rect(220, 100, 200, 300), _sideBarScrollPosition, new Rect(0, 0, 150, Enum.GetNames(typeof(Enums.WeaponFireType)).Length * (60)));

        for (int i = 0; i < _numberOfFireTypes; i++)
        {
            if (GUI.Button(new Rect(0, i * 60, 150, 50), ((Enums.WeaponFireType)i).ToString()))
            {
                // The fire type picked here decides on the next OnGUI pass whether DisplayNone
                // shows the burst fields.
                _selectedFireType = (Enums.WeaponFireType)i;
            }
        }
        GUI.EndScrollView();
    }

    private void DisplayDamageTypes()
    {
        _sideBarScrollPosition = GUI.BeginScrollView(new Rect(220, 100, 200, 300), _sideBarScrollPosition, new Rect(0, 0, 150, _numberOfDamageTypes * (60)));

        for (int i = 0; i < _numberOfDamageTypes; i++)
        {
            if (GUI.Button(new Rect(0, i * 60, 150, 50), ((Enums.DamageElement)i).ToString()))
            {
                // Stored as the profile's ProjectileDamageType when Create is pressed.
                _selectedDamageType = (Enums.DamageElement)i;
            }
        }

        GUI.EndScrollView();
    }

    void Start()
    {

    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.J))
        {
            // While hidden, OnGUI draws nothing, so the Create button cannot be pressed.
            _showEditor = !_showEditor;
        }
    }
}

/*
 * Shows the ammo of the player's current weapon every frame. Weapons with ammo type None show
 * current and maximum rounds, and currency-fired weapons show that currency's balance in the
 * current-ammo label. The weapon is read once in Initialize, so a later weapon swap is not shown
 * until Initialize runs again.
 */
using UnityEngine;
using UnityEngine.UI;

public class AmmoDisplayer : UIButton
{
    [SerializeField]
    private Text _current;
    [SerializeField]
    private Text _max;

    private WeaponController _playerWeapon;

    public void Initialize(GameObject player)
    {
        _playerWeapon = player.GetComponent<EquipmentController>().CurrentWeapon;
    }

    private void Update()
    {
        // Before Initialize runs, or if the player has no current weapon, the labels are left as
        // they are.
        if (_playerWeapon != null)
        {
            switch (_playerWeapon.AmmoType)
            {
                case Enums.AmmoTypes.None:
                    _current.text = _playerWeapon.CurrentAmmo.ToString();
                    _max.text = _playerWeapon.AmmoCapacity.ToString();
                    break;
                case Enums.AmmoTypes.SoftCurrency:
                    _current.text = CurrencyManager.AmountOfCurrency(Enums.CurrencyType.SoftCurrency).ToString();
                    break;
                case Enums.AmmoTypes.HardCurrency:
                    _current.text = CurrencyManager.AmountOfCurrency(Enums.CurrencyType.HardCurrency).ToString();
                    break;
                default:
                    _current.text = "ERROR";
                    break;
            }
        }
    }
}

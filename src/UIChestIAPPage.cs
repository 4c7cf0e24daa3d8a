/*
 * Store page for one chest type. It shows the chest's name and description, plus either a price
 * with a countdown to the next free chest or a FREE label. A ChestManager created in Awake
 * supplies the data. The page redraws when enabled, after every successful inventory fetch, and
 * when the countdown coroutine sees the free chest become available. Each redraw rebinds the buy
 * button to claim the chest or to buy it.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class UIChestIAPPage : UIBaseComponentController
{
    private const string FREE_LABEL = "FREE";
    #region Inspector variables

    [SerializeField]
    [TextArea]
    private string _defaultTimerTitle;

    [SerializeField]
    [TextArea]
    private string _availableChestTitle;

    [SerializeField]
    private Enums.ChestType _chestType;

    [SerializeField]
    private Button _buyButton;

    [SerializeField]
    private Text _priceText;

    [SerializeField]
    private Text _titleText;

    [SerializeField]
    private Text _descriptionText;

    [SerializeField]
    private Text _timerTitleText;

    [SerializeField]
    private Text _timerText;

    [SerializeField]
    private GameObject _timer;

    #endregion

    #region Support variables

    ChestManager _chestManager;
    /// <summary>
    /// The free-chest state seen on the previous tick, used to redraw only on the tick where it
    /// turns true.
    /// </summary>
    bool _lastShouldGetFreeChest;

    #endregion

    #region Init

    #region Unity lifecycle

    private void Awake()
    {
        _chestManager = new ChestManager(_chestType);
        UserInventoryManager.FetchInventorySucceeded += UpdateGraphics;
    }

    #endregion

    #endregion


    #region Support functions

    #region Due to UI Lyfecycle
    /// <summary>
    /// Refreshes data, redraws and starts a new countdown each time the page is shown. OnDisable
    /// stops every coroutine on this component, so showing the page again never runs two
    /// countdowns.
    /// </summary>
    private void OnEnable()
    {
        if(_chestManager != null)
        {
            _chestManager.UpdateData();
        }
        UpdateGraphics();
        StartCoroutine(UpdateCounter());

    }

    private void OnDisable()
    {
        StopAllCoroutines();
    }

    #endregion
    /// <summary>
    /// Ticks once a second. Example: with 1 day 2 h 5 min 9 s left, hours is 1*24+2 = 26 and the
    /// text reads "26 : 05 : 09", so days are folded into the hour field.
    /// </summary>
    private IEnumerator UpdateCounter()
    {
        while(true)
        {
            // Redraws only on the tick where the free chest becomes available; on every other tick
            // it writes the countdown text.
            if(_chestManager.ShouldGetFreeChest && !_lastShouldGetFreeChest)
            {
                UpdateGraphics();
            } else
            {
                System.TimeSpan timeLeft = _chestManager.NextChestTime - TimeManager.Instance.CurrentTime();
                string hours = (timeLeft.Days * 24 + timeLeft.Hours).ToString().PadLeft(2, '0');
                string minutes = (timeLeft.Minutes).ToString().PadLeft(2, '0');
                string seconds = (timeLeft.Seconds).ToString().PadLeft(2, '0');
                _timerText.text = hours + " : " + minutes + " : " + seconds;
            }
            _lastShouldGetFreeChest = _chestManager.ShouldGetFreeChest;
            yield return new WaitForSeconds(1);
        }
    }

    private void OnDestroy()
    {
        UserInventoryManager.FetchInventorySucceeded -= UpdateGraphics;
        // Also has the ChestManager this page created drop its own event subscriptions.
        _chestManager.UnsubscribeToEvents();
    }

    private void UpdateGraphics()
    {
        if(_chestManager.ChestProfile != null)
        {
            _titleText.text = _chestManager.ChestProfile.Name;
            _descriptionText.text = _chestManager.ChestProfile.Description;
            
            // An owned chest is shown as FREE as well, because the button then claims it instead
            // of buying it.
            if (_chestManager.ShouldGetFreeChest || _chestManager.HasChestInInventory)
            {
                _priceText.text = FREE_LABEL;
                _timerTitleText.text = _availableChestTitle;
                _timer.TrySetActive(false);
            }
            else
            {
                // Common chests are priced in soft currency and Premium chests in hard currency.
                // For any other type, or a missing cost entry, the price text keeps its previous
                // value.
                switch (_chestType)
                {
                    case Enums.ChestType.Common:
                        if (_chestManager.ChestProfile.Cost.ContainsKey(Enums.CurrencyType.SoftCurrency))
                        {
                            _priceText.text = _chestManager.ChestProfile.Cost[Enums.CurrencyType.SoftCurrency].ToString();
                        }
                        break;
                    case Enums.ChestType.Premium:
                        if (_chestManager.ChestProfile.Cost.ContainsKey(Enums.CurrencyType.HardCurrency))
                        {
                            _priceText.text = _chestManager.ChestProfile.Cost[Enums.CurrencyType.HardCurrency].ToString();
                        }
                        break;
                }

                _timerTitleText.text = _defaultTimerTitle;

                _timer.TrySetActive(true);
            }

            UpdateButtonListeners();
        } else
        {
            Debug.LogWarning("Can't find common chest's profile");
        }
    }

    private void UpdateButtonListeners()
    {
        if (_buyButton != null)
        {
            // RemoveAllListeners clears listeners added from code before rebinding, so repeated
            // redraws never stack handlers. Listeners set in the inspector are not removed by it.
            _buyButton.onClick.RemoveAllListeners();
            if(_chestManager.HasChestInInventory || _chestManager.ShouldGetFreeChest)
            {
                _buyButton.onClick.AddListener(_chestManager.GetChest);
            }
            else
            {
                _buyButton.onClick.AddListener(_chestManager.BuyChest);
            }
        }
        else
        {
            Debug.LogWarning("Can't populate " + _chestType + " chest IAP");
        }
    }

    #endregion
}

/*
 * Level-up popup that shows the player's current level and the reward described by a JSON string,
 * then reports the reward as a resource gain. The reward counts as soft currency unless its type
 * field equals "01", which switches it to hard currency and the hard-currency icon.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

using JsonFx.Json;

public class UILevelUpPopup : UIBasePopup
{
    private const string REWARD_TYPE_KEY = "rewardType";
    private const string REWARD_AMOUNT_KEY = "rewardAmount";

    [SerializeField]
    private Text _rewardAmount;
    [SerializeField]
    private Text _level;
    [SerializeField]
    private Image _rewardIcon;
    [SerializeField]
    private Sprite _hardCurrencySprite;

    private static ResourcesPrefab _levelUpPrefab = new ResourcesPrefab("GUI/UI_LevelUpPopup");
    public static void CreatePopup(string reward)
    {
        GameObject go = UIElementSpawner.CreateElementRenderedOnTop(_levelUpPrefab.Prefab, UICanvasType.Popup);
        UILevelUpPopup levelUpPopup = go.GetComponent<UILevelUpPopup>();

        // A missing component only logs a warning, and the spawned popup stays unpopulated.
        if (levelUpPopup != null)
        {
            levelUpPopup.Setup(reward);
        }
        else
        {
            Debug.LogWarning("Spawned Popup does not have component UILevelUpPopup");
        }
    }

    public void Setup(string reward)
    {
        _level.text = ExperienceManager.PlayerCurrentLevel.ToString();
        ParseReward(reward);
    }

    private void ParseReward(string reward)
    {
        Dictionary<string, object> rewardData = JsonReader.Deserialize<Dictionary<string, object>>(reward);
        // Both keys must be present; otherwise nothing is shown or tracked, and the labels keep
        // their prefab values.
        if (rewardData.ContainsKey(REWARD_AMOUNT_KEY) &&
            rewardData.ContainsKey(REWARD_TYPE_KEY))
        {
            Enums.CurrencyType type = Enums.CurrencyType.SoftCurrency;
            // Parsed from the value's string form, so an amount of 50 shows as "+50".
            int amount = int.Parse(rewardData[REWARD_AMOUNT_KEY].ToString());

            _rewardAmount.text = "+" + amount.ToString();
            
            if (rewardData[REWARD_TYPE_KEY].ToString() == "01")
            {
                type = Enums.CurrencyType.HardCurrency;
                _rewardIcon.sprite = _hardCurrencySprite;
            }

            EventTrackingManager.SendResourceGainEvent(amount, type, EventTrackingManager.ResourceItemTypes.Reward, "levelUp");
        }
    }
}

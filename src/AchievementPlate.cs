/*
 * Drives one achievement row in a list. Populate records which achievement the row stands for and
 * hides the completion mark. AchievementAwarded later replaces the currency reward display with
 * that mark and moves the row into the earned sort bucket.
 */
using UnityEngine;
using UnityEngine.UI;

public class AchievementPlate : MonoBehaviour
{
    /// <summary>
    /// Earned rows get 0, the lowest of the three sort values declared here.
    /// </summary>
    private const int EARNED_SORT_ORDER_VALUE = 0;
    private const int HARD_SORT_ORDER_VALUE = 1;
    private const int SOFT_SORT_ORDER_VALUE = 2;
    private const string HIDDEN_TITLE = "Hidden";
    private const string HIDDEN_DESCRIPTION = "Try new things to discover this achievement";

    [SerializeField] private Text _achievementTitle;
    [SerializeField] private Text _achievementDescription;
    [SerializeField] private GameObject _hardCurrencyIcon;
    [SerializeField] private GameObject _softCurrencyIcon;
    [SerializeField] private Text _hardCurrencyLabel;
    [SerializeField] private Text _softCurrencyLabel;
    [SerializeField] private GameObject _completionIcon;

    public int AchievementId { get; set; }
    public int SortOrderValue { get; set; }

    public void Populate(AchievementEntity achievement)
    {
        AchievementId = achievement.AchievementId;
        // A freshly populated row always starts out looking unearned, and only AchievementAwarded
        // shows the mark.
        _completionIcon.SetActive(false);
    }

    public void AchievementAwarded()
    {
        // Both hard and soft reward icons and labels are hidden whichever currency the achievement
        // paid, so an earned row shows only the completion mark.
        _hardCurrencyIcon.TrySetActive(false);
        _softCurrencyIcon.TrySetActive(false);
        _hardCurrencyLabel.gameObject.TrySetActive(false);
        _softCurrencyLabel.gameObject.TrySetActive(false);
        _completionIcon.TrySetActive(true);
        SortOrderValue = EARNED_SORT_ORDER_VALUE;
    }
}

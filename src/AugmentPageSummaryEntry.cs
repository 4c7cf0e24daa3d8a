/*
 * Shows one augment stat as a UI row, with a descriptive name and a formatted value, and can blank
 * the row and hide its background.
 */
using UnityEngine;
using UnityEngine.UI;

public class AugmentPageSummaryEntry : MonoBehaviour {

    [SerializeField]
    private Text _statName;

    [SerializeField]
    private Text _statValue;

    [SerializeField]
    private Image _background;

    public void Populate(AugmentStat stat) {
        _statName.text = ObmeLorStringUtils.AugmentStats.GetAugmentStatStringWithDescription(stat, false);
        _statValue.text = ObmeLorStringUtils.AugmentStats.GetAugmentStatString(stat);
    }

    public void SetEnabled(bool enabled) {
        // Text is cleared only when disabling; enabling keeps whatever Populate last wrote, so
        // call Populate before showing the row again.
        if (!enabled) {
            _statName.text = string.Empty;
            _statValue.text = string.Empty;
        }
        
        MonoBehaviourExtension.TrySetGameObjectActive(_background, enabled, true);
    }
}

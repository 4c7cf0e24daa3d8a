/*
 * Places a slider along a collider's bounds to show a leaderboard rank, and writes the score and
 * rank as text on the slider. GetScoreSuccess stores the rank and score from a leaderboard entry
 * and then runs SetSliderPosition again. SetSliderPosition clamps the rank, maps it through tiered
 * percentages so the top ranks share a small part of the bar, and moves the slider. Awake places
 * the slider once using the starting values.
 */
using UnityEngine;

public class MultiTierBarAndSlider : MonoBehaviour
{
    /// <summary>
    /// The tier fractions divide the rank share, and the visual fractions give each tier's share of
    /// the bar, in CalculatePositionPercent.
    /// </summary>
    private const float TIER_1_PERCENT = 0.25f;
    private const float TIER_2_PERCENT = 0.50f;
    private const float TIER_3_PERCENT = 0.75f;
    private const float TIER_4_PERCENT = 1.00f;
    private const float TIER_1_VISUAL_PERCENT = 0.10f;
    private const float TIER_2_VISUAL_PERCENT = 0.50f;
    private const float TIER_3_VISUAL_PERCENT = 0.75f;
    private const float TIER_4_VISUAL_PERCENT = 1.00f;
    private const string GREATER_THAN_40 = ">40";

    //---Serialized Private Variables---//
    [SerializeField]
    private SliderBar _slider;
    [SerializeField]
    private GameObject _sliderBoundsObject;
    [SerializeField]
    private bool _sliderVertical = true;

    //---Private Variables---//
    private int _tickCount = 40;	
    private int _score;

    //---Public Properties---//
    public int TickCount
    {
        get { return _tickCount; }
        set { _tickCount = value; }
    }
    public int SliderPosition { get; set; }

	void Awake () 
    {
        SetSliderPosition();
	}

    //---EVENT METHODS---//
    private void GetScoreSuccess(UserLeaderBoardEntity score)
    {
        if (this != null)
        {
            // A missing entry or rank puts the slider one past the last tick. SetSliderPosition
            // clamps that to _tickCount, and with the default 40 ticks the label shows ">40".
            SliderPosition = score != null && score.Position.HasValue
                ? score.Position.Value
                : _tickCount + 1;

            _score = score != null
                ? score.Score
                : 0;

            SetSliderPosition();
        }
    }

    //---PRIVATE METHODS---//
    private void SetSliderPosition()
    {
        Vector3 boundsMax = _sliderBoundsObject.GetComponent<Collider>().bounds.max;
        Vector3 boundsMin = _sliderBoundsObject.GetComponent<Collider>().bounds.min;
        Vector3 position = _slider.transform.position;
        float sliderPosition = SliderPosition > _tickCount
            ? _tickCount
            : SliderPosition;
        float percentPosition = CalculatePositionPercent(sliderPosition);

        float distance = 0;
        if (_sliderVertical)
        {
            distance = boundsMax.y - boundsMin.y;
            // Percent 0 puts the slider at the max edge and 1 at the min edge, so rank 1 sits near
            // the top of a vertical bar.
            position.y = boundsMin.y + (1 - percentPosition) * distance;
        }
        else
        {
            distance = boundsMax.x - boundsMin.x;
            position.x = boundsMin.x + (1 - percentPosition) * distance;
        }

        _slider.SetPercent(_score.ToString());
        // Ranks above 40 show the fixed text instead of the number.
        _slider.SetScore(SliderPosition > 40
            ? GREATER_THAN_40
            : SliderPosition.ToString());
        
        _slider.transform.position = position;
    }
    private float CalculatePositionPercent(float position)
    {
        float segmentPercent = 1.0f;
        float visualPercent = 1.0f;

        // Tier bounds are fixed ranks 10, 20 and 30. With 40 ticks, rank 10 gives 10/40/0.25*0.10
        // = 0.10 and rank 11 gives 11/40/0.50*0.50 = 0.275, so the first ten ranks share the first
        // tenth of the bar.
        if (position <= 10)
        {
            segmentPercent = TIER_1_PERCENT;
            visualPercent = TIER_1_VISUAL_PERCENT;
        }
        else if (position <= 20)
        {
            segmentPercent = TIER_2_PERCENT;
            visualPercent = TIER_2_VISUAL_PERCENT;
        }
        else if (position <= 30)
        {
            segmentPercent = TIER_3_PERCENT;
            visualPercent = TIER_3_VISUAL_PERCENT;
        }
        else
        {
            segmentPercent = TIER_4_PERCENT;
            visualPercent = TIER_4_VISUAL_PERCENT;
        }
        return position / _tickCount / segmentPercent * visualPercent;
    }
}

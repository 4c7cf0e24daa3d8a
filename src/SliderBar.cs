/*
 * Holds two text labels and sets them from strings. MultiTierBarAndSlider writes the score into
 * the percent label and the rank into the score label.
 */
using UnityEngine;
using UnityEngine.UI;

public class SliderBar : MonoBehaviour 
{
    //---Serialized Private Variables---//
    [SerializeField]
    private Text _percent;
    [SerializeField]
    private Text _score;
    
    //---PUBLIC METHODS---//
    public void SetPercent(string percent)
    {
        _percent.text = percent;
    }

    public void SetScore(string score)
    {
        _score.text = score;
    }
}

/*
 * Writes one string into every Text in the serialized list so all the labels match, and an empty
 * list changes nothing.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SetButtonText : MonoBehaviour
{
    [SerializeField] private List<Text> _labels;

    public void SetText(string text)
    {
        for (var i = 0; i < _labels.Count; i++)
        {
            _labels[i].text = text;
        }
    }

}

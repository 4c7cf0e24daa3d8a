/*
 * Serializable pairing of a Toggle with the GameObject that holds its tab's content.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

[Serializable]
public class TabTogglePair
{
    public Toggle Toggle;
    public GameObject TabContent;
}

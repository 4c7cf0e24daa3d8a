/*
 * Plain data holder pairing a screen rectangle with a HUD button action and an id.
 */
using System;
using UnityEngine;

public class HotSpot
{
    public Rect ScreenArea { get; set; }
    public Enums.HudButtonAction Action { get; set; }
    public int Id { get; set; }
}

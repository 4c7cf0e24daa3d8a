using System;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The project's own components UICutoffBar (through HudHealth), DestroyAfterSeconds and the touch screen's movement
/// stick, driven through the engine stand-in's player loop.
/// </summary>
public class ComponentTests
{
    /// <summary>
    /// Allowed drift for fills read after RunFor, which advances in whole frames rather than exact
    /// seconds.
    /// </summary>
    private const float Tolerance = 0.05f;

    /// <summary>
    /// Gives HudHealth an Image beside it for the bar and two Text objects for its _current and
    /// _max fields, so the bar methods find every reference they use.
    /// </summary>
    private static HudHealth CreateHudHealth(out Image image)
    {
        var go = new GameObject("HudHealth");
        image = go.AddComponent<Image>();
        HudHealth hud = go.AddComponent<HudHealth>();
        TestGame.SetField(hud, "_current", new GameObject("Current").AddComponent<Text>());
        TestGame.SetField(hud, "_max", new GameObject("Max").AddComponent<Text>());
        return hud;
    }

    [Fact]
    public void HudHealth_ShowsHealthFractionAndEmptiesOnDeath()
    {
        EngineHost.Reset();
        Image image;
        HudHealth hud = CreateHudHealth(out image);

        var player = new GameObject("Player");
        player.AddComponent<DamageReceiver>();
        Health health = player.AddComponent<Health>();
        health.Init(120f, 30f);
        EngineHost.Step();

        hud.UpdateHealth(health);
        // 0.25 is 30 over 120, the two values Init was given.
        Assert.Equal(0.25f, image.fillAmount, 3);

        hud.PlayerKilled(new DamageInfo());
        Assert.Equal(0f, image.fillAmount, 3);
    }

    [Fact]
    public void ReloadBar_DrainsPausesAndResumesAsWeaponEventsDrive()
    {
        EngineHost.Reset();
        Image image;
        HudHealth bar = CreateHudHealth(out image);
        EngineHost.Step();

        // Bound the way Hud binds the weapon's reload events.
        Action<float> reloadStart = bar.DrainBar;
        Action reloadPause = bar.StopInterpolation;
        Action<float, float> reloadResume = bar.DrainBar;

        reloadStart(2f);
        EngineHost.RunFor(0.5f);
        // Draining from full over 2 seconds leaves 1 - 0.5 / 2 = 0.75 after half a second.
        Assert.InRange(image.fillAmount, 0.75f - Tolerance, 0.75f + Tolerance);

        reloadPause();
        float paused = image.fillAmount;
        EngineHost.RunFor(1f);
        Assert.Equal(paused, image.fillAmount);

        // WeaponController.ResumeReload reports 0.75 and 1.5 seconds left for a 2 second reload.
        reloadResume(0.75f, 1.5f);
        EngineHost.RunFor(0.75f);
        // The resumed drain starts at 0.75 and ends at 0 after 1.5 seconds, so after 0.75 seconds
        // it is halfway, at 0.375.
        Assert.InRange(image.fillAmount, 0.375f - Tolerance, 0.375f + Tolerance);
        EngineHost.RunFor(1f);
        Assert.Equal(0f, image.fillAmount);
    }

    [Fact]
    public void SetToPercent_StopsARunningFillAndKeepsItsValue()
    {
        EngineHost.Reset();
        Image image;
        HudHealth bar = CreateHudHealth(out image);
        EngineHost.Step();

        bar.FillBar(1f);
        EngineHost.RunFor(0.3f);
        // FillBar(1f) fills from 0 to full over one second, so 0.3 seconds gives about 0.3.
        Assert.InRange(image.fillAmount, 0.3f - Tolerance, 0.3f + Tolerance);

        bar.SetToPercent(0.6f);
        EngineHost.RunFor(1f);
        // The value would be 1 after a further second if SetToPercent had not stopped the running
        // fill.
        Assert.Equal(0.6f, image.fillAmount, 3);
    }

    [Fact]
    public void DestroyAfterSeconds_DestroysThroughGameObjectManagerAfterTimeToLive()
    {
        EngineHost.Reset();
        var spawned = new GameObject("Spawned");
        // As SpawnPrefabAbility adds it to a spawned object.
        DestroyAfterSeconds timer = spawned.AddComponent<DestroyAfterSeconds>();
        timer.TimeToLive = 1f;

        EngineHost.RunFor(0.9f);
        // == null relies on Unity's object equality, which treats a destroyed object as null.
        Assert.False(spawned == null);
        Assert.True(timer.HasInitialized);

        EngineHost.RunFor(0.2f);
        Assert.True(spawned == null);
    }

    [Fact]
    public void DestroyAfterSeconds_StoppedTimerKeepsObjectUntilRestarted()
    {
        EngineHost.Reset();
        var projectile = new GameObject("Projectile");
        DestroyAfterSeconds timer = projectile.AddComponent<DestroyAfterSeconds>();
        // As Projectile sets it up: local destroy, stopped on DisableLocally, restarted on EnableLocally.
        timer.ShouldDestroyWithGameObjectManager = false;
        timer.TimeToLive = 0.5f;
        // One Step lets the timer start before it is stopped.
        EngineHost.Step();

        timer.StopTimedDestroy();
        EngineHost.RunFor(1f);
        Assert.False(projectile == null);

        timer.Start();
        EngineHost.RunFor(0.4f);
        Assert.False(projectile == null);
        // The object survives 0.4 seconds and is gone after 0.6, so the 0.5 second lifetime counts
        // from the Start call, not from creation.
        EngineHost.RunFor(0.2f);
        Assert.True(projectile == null);
    }

    [Fact]
    public void TouchScreen_AFixedMovementStickPointsFromTheBoxCentreToTheTouch()
    {
        EngineHost.Reset();
        PlayerPrefs.SetInt("DynamicJoystick", 0);
        var input = new GameObject("Input").AddComponent<InputStrategyTouchScreen>();
        input.DisableAllInput = false;
        // The HUD's movement box, 200 pixels wide, its centre at (150, 150) on the screen.
        RectTransform box = new GameObject("MoveStick", typeof(RectTransform)).GetComponent<RectTransform>();
        box.sizeDelta = new Vector2(200f, 200f);
        box.position = new Vector3(150f, 150f, 0f);
        input.MovementBox = box;
        input.MovementStickBounds = box;

        EngineHost.SetTouches(new Touch { fingerId = 0, position = new Vector2(150f, 220f), phase = TouchPhase.Began });
        EngineHost.Step();

        // The touch lies 70 pixels straight above the centre, and the expected value is the unit
        // vector (0, 1) pointing there.
        Assert.Equal(new Vector2(0f, 1f), input.Movement);
    }
}

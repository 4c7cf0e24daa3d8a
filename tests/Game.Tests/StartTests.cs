/*
 * Boots the game from an empty scene holding only a Bootloader and checks where startup ends for
 * each network state. Boot seeds two login keys and a reachability before adding the Bootloader,
 * then steps two frames so its startup runs. Each test then reads the loaded scene, the frame
 * rate, the prefs or the error popup.
 */
using UnityEngine;
using Xunit;

/// <summary>
/// The start: Bootloader in the first scene, as example/ runs it.
/// </summary>
public class StartTests
{
    private static void Boot(NetworkReachability reachability)
    {
        TestGame.Reset();
        TestGame.AddConfirmPopupPrefabs();
        EngineHost.InternetReachability = reachability;
        PlayerPrefs.SetInt("DevKey", 1);
        PlayerPrefs.SetString("ObmeLorUserId", "someone");
        new GameObject("Bootloader").AddComponent<Bootloader>();
        EngineHost.Step(2);
    }

    [Fact]
    public void Boot_LoadsTheLoginSceneAndClearsTheLoginKeysOnce()
    {
        Boot(NetworkReachability.ReachableViaLocalAreaNetwork);

        Assert.Equal("Login", Application.loadedLevelName);
        Assert.Equal(30, Application.targetFrameRate);
        // Both keys were seeded by Boot, so their absence shows that startup removed them.
        Assert.False(PlayerPrefs.HasKey("ObmeLorUserId"));
        Assert.False(PlayerPrefs.HasKey("DevKey"));
    }

    [Fact]
    public void Boot_WithoutInternet_ShowsTheNoConnectionErrorAndStays()
    {
        Boot(NetworkReachability.NotReachable);

        Assert.NotEqual("Login", Application.loadedLevelName);
        UIConfirmMenu popup = Object.FindObjectOfType<UIConfirmMenu>();
        Assert.Equal("Error: No internet connection detected.", TestGame.GetField<UnityEngine.UI.Text>(popup, "_messageText").text);
    }
}

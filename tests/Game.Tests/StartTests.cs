using UnityEngine;
using Xunit;

/// <summary>
/// The start: Bootloader in the first scene, as example/ runs it.
/// </summary>
public class StartTests
{
    private static Bootloader Boot(NetworkReachability reachability)
    {
        EngineHost.Reset();
        EngineHost.InternetReachability = reachability;
        PlayerPrefs.SetInt("DevKey", 1);
        PlayerPrefs.SetString("ObmeLorUserId", "someone");
        Bootloader bootloader = new GameObject("Bootloader").AddComponent<Bootloader>();
        EngineHost.Step(2);
        return bootloader;
    }

    [Fact]
    public void Boot_LoadsTheLoginSceneAndClearsTheLoginKeysOnce()
    {
        Boot(NetworkReachability.ReachableViaLocalAreaNetwork);

        Assert.Equal("Login", Application.loadedLevelName);
        Assert.Equal(30, Application.targetFrameRate);
        Assert.False(PlayerPrefs.HasKey("ObmeLorUserId"));
        Assert.False(PlayerPrefs.HasKey("DevKey"));
    }

    [Fact]
    public void Boot_WithoutInternet_StaysOnTheFirstScene()
    {
        Bootloader bootloader = Boot(NetworkReachability.NotReachable);

        Assert.NotEqual("Login", Application.loadedLevelName);
        Assert.True(bootloader != null);
    }
}

/*
 * Drives the settings popup and the quality controller as a player would, then checks the
 * PlayerPrefs keys and game state their handlers write. Each test starts from TestGame.Reset and
 * builds the popup with OpenSettings. The controls are changed by setting isOn or normalizedValue
 * directly; in Unity those setters raise onValueChanged just as a tap does. Opening a second popup
 * afterwards shows what the stored keys restore.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The settings through the game's own settings popup (UISettingsBase) and quality controller:
/// camera perspective, inverted aim, sensitivity and quality level, each kept in
/// PlayerPrefs under the key the rest of the game reads.
/// </summary>
public class SettingsJobTests
{

    /// <summary>
    /// Keeps the placeholders the tests read back. The sound and music sliders are wired into the
    /// script but not kept here, because no test reads them.
    /// </summary>
    private class SettingsPopup
    {
        public Toggle FirstPerson, ThirdPerson, Invert;
        public Slider Sensitivity;
        public Text InvertLabel;
    }

    /// <summary>The settings popup as its prefab held it: two perspective toggles, the invert toggle and label, three sliders.</summary>
    private static SettingsPopup OpenSettings()
    {
        var popup = new SettingsPopup();
        var go = new GameObject("Settings");
        // Kept inactive while wiring, because Unity holds back Awake and OnEnable of a component
        // added to an inactive object. The script therefore first runs with every field below
        // already set instead of null.
        go.SetActive(false);
        UISettingsBase settings = go.AddComponent<UISettingsBase>();
        TestGame.SetField(settings, "_firstPersonModeToggle", popup.FirstPerson = TestGame.AddChild<Toggle>(go, "FirstPerson"));
        TestGame.SetField(settings, "_thirdPersonModeToggle", popup.ThirdPerson = TestGame.AddChild<Toggle>(go, "ThirdPerson"));
        TestGame.SetField(settings, "_controlInvertToggle", popup.Invert = TestGame.AddChild<Toggle>(go, "Invert"));
        TestGame.SetField(settings, "_sensitivitySlider", popup.Sensitivity = TestGame.AddChild<Slider>(go, "Sensitivity"));
        // These sliders are unchecked but still wired so the script finds every reference it looks
        // up.
        TestGame.SetField(settings, "_soundSlider", TestGame.AddChild<Slider>(go, "Sound"));
        TestGame.SetField(settings, "_musicSlider", TestGame.AddChild<Slider>(go, "Music"));
        TestGame.SetField(settings, "_controlsInversionLabel", popup.InvertLabel = TestGame.AddChild<Text>(go, "InvertLabel"));
        go.SetActive(true);
        return popup;
    }

    [Fact]
    public void PerspectiveToggleStoresTheModeAndReportsOnlyAChange()
    {
        TestGame.Reset();
        int changes = 0;
        Action onChanged = () => changes++;
        // Counts PerspectiveModeChanged on the shared manager. The finally block removes the
        // handler so later tests do not bump this counter.
        BBLGameManager.Instance.PerspectiveModeChanged += onChanged;
        try
        {
            SettingsPopup popup = null;
            string opening = TestGame.Log(() => popup = OpenSettings());
            Assert.Contains("design UIClicks:Settings", opening);
            // First person until the player picks otherwise.
            Assert.True(popup.FirstPerson.isOn);
            Assert.False(popup.ThirdPerson.isOn);

            string toggling = TestGame.Log(() => popup.FirstPerson.isOn = false);
            // The default of 1 means a missing key would read as first person, so reading 0 proves
            // the toggle wrote the key. The click is logged under the mode switched to,
            // ThirdPerson.
            Assert.Equal(0, PlayerPrefs.GetInt("FirstPersonMode", 1));
            Assert.False(BBLGameManager.Instance.FirstPersonMode);
            Assert.Contains("design UIClicks:ThirdPerson", toggling);
            Assert.Equal(1, changes);

            // Setting the mode it already has must raise no event, so the count stays at 1.
            BBLGameManager.Instance.FirstPersonMode = false;
            Assert.Equal(1, changes);
        }
        finally
        {
            BBLGameManager.Instance.PerspectiveModeChanged -= onChanged;
        }
    }

    [Fact]
    public void InvertToggleStoresTheSettingAndLabelsIt()
    {
        TestGame.Reset();
        SettingsPopup popup = OpenSettings();
        Assert.False(popup.Invert.isOn);
        Assert.Equal("INVERT OFF", popup.InvertLabel.text);

        popup.Invert.isOn = true;
        Assert.Equal(1, PlayerPrefs.GetInt("InvertControl"));
        Assert.Equal("INVERT ON", popup.InvertLabel.text);

        // The next time the settings open they show the stored setting.
        SettingsPopup reopened = OpenSettings();
        // The reopened popup is a new object with a fresh toggle, so its isOn and label can only
        // come from the stored InvertControl key.
        Assert.True(reopened.Invert.isOn);
        Assert.Equal("INVERT ON", reopened.InvertLabel.text);
    }

    [Fact]
    public void SensitivityIsStoredWithinItsLimits()
    {
        TestGame.Reset();
        SettingsPopup popup = OpenSettings();
        Assert.Equal(0.5f, popup.Sensitivity.normalizedValue);

        popup.Sensitivity.normalizedValue = 0.8f;
        Assert.Equal(0.8f, PlayerPrefs.GetFloat("Sensitivity"), 4);

        popup.Sensitivity.normalizedValue = 0f;
        // The slider's bottom is stored as 0.05 rather than 0, while 0.8 above was stored
        // unchanged.
        Assert.Equal(0.05f, PlayerPrefs.GetFloat("Sensitivity"), 4);
    }

    [Fact]
    public void QualityChoiceIsAppliedAndKept()
    {
        TestGame.Reset();
        // Builds a fresh controller on each call. The three toggles share one ToggleGroup so that
        // turning one on turns the others off, and indices 0 to 2 are High, Medium and Low.
        Func<Toggle[]> openQualitySettings = () =>
        {
            var go = new GameObject("Quality");
            go.SetActive(false);
            var controller = go.AddComponent<UIQualitySettingsController>();
            var group = go.AddComponent<ToggleGroup>();
            var toggles = new[] { TestGame.AddChild<Toggle>(go, "High"), TestGame.AddChild<Toggle>(go, "Medium"), TestGame.AddChild<Toggle>(go, "Low") };
            foreach (Toggle toggle in toggles)
            {
                toggle.group = group;
            }
            TestGame.SetField(controller, "_highButton", toggles[0]);
            TestGame.SetField(controller, "_mediumButton", toggles[1]);
            TestGame.SetField(controller, "_lowButton", toggles[2]);
            go.SetActive(true);
            return toggles;
        };

        QualitySettings.SetQualityLevel(4);
        Toggle[] quality = openQualitySettings();
        // Nothing saved yet: High.
        Assert.Equal((int)Enums.GameQualitySettings.High, QualitySettings.GetQualityLevel());
        Assert.True(quality[0].isOn);

        quality[2].isOn = true;
        Assert.Equal((int)Enums.GameQualitySettings.Low, QualitySettings.GetQualityLevel());
        Assert.Equal((int)Enums.GameQualitySettings.Low, PlayerPrefs.GetInt("QualitySettings"));

        // The next start applies the saved level.
        QualitySettings.SetQualityLevel(0);
        // The level is set to 0 first, so reading Low afterwards shows the controller applied the
        // saved key. High reads off because the group switched it off when Low came on.
        Toggle[] reopened = openQualitySettings();
        Assert.Equal((int)Enums.GameQualitySettings.Low, QualitySettings.GetQualityLevel());
        Assert.True(reopened[2].isOn);
        Assert.False(reopened[0].isOn);
    }
}

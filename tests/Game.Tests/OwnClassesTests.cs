using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using ObmeLor.Common.JsonParser;
using ObmeLorEngine.Core.Data;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The project's own classes with rules of their own (Parsers, the JSON reader and
/// writer, ExperienceManager, ObmeLorMath.Modulus), each driven through the
/// first-commit code that uses it. The Persistent values are the settings' and the login method's
/// (SettingsJobTests, LoginJobTests.TheGuestButtonLogsInOnce_AndRemembersTheDeviceLogin).
/// </summary>
public class OwnClassesTests
{
    private static void InvokeStatic(Type type, string method, params object[] args)
    {
        type.GetMethod(method, BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, args);
    }

    [Fact]
    public void AdRuleValuesParseWithAPointWhateverTheLanguageAndSkipWords()
    {
        CultureInfo culture = CultureInfo.CurrentCulture;
        try
        {
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            var rule = new AdRule("spender", "HasPurchasedAmount 1.5 & HasMadePurchaseWithinDays 7");
            DateTime yesterday = DateTime.UtcNow.AddDays(-1);
            Assert.False(rule.DoesRulePass(yesterday, 1.4f));
            Assert.True(rule.DoesRulePass(yesterday, 1.5f));
            Assert.False(rule.DoesRulePass(DateTime.UtcNow.AddDays(-8), 2f));

            // A value that is not a number makes no rule, so nothing blocks.
            Assert.True(new AdRule("broken", "HasPurchasedAmount lots").DoesRulePass(null, 0f));
        }
        finally
        {
            CultureInfo.CurrentCulture = culture;
        }
    }

    [Fact]
    public void PatchSetSavedAndLoadedThroughTheJsonParser()
    {
        var patchSet = new ObmeLorPatchSet();
        patchSet.PushServerPatch(new PatchEntity
        {
            PatchLocation = "http://patches.local/bbl/Levels_3.unity3d?v=2",
            PatchSize = 2048,
            Hash = "3352610595",
            GameVersion = 1203
        }, "/data/Patches/");

        JsonWriter writer = new JsonWriter(new System.IO.StringWriter());
        writer.WriteObjectStart();
        Assert.False(patchSet.SaveData(writer, DataType.Live));
        Assert.True(patchSet.SaveData(writer, DataType.Local));
        writer.WriteObjectEnd();
        string json = writer.TextWriter.ToString();

        var loaded = new ObmeLorPatchSet();
        JsonReader reader = new JsonReader(json);
        while (reader.Read())
        {
            if (reader.Token == JsonToken.PropertyName)
            {
                Assert.True(loaded.LoadData((string)reader.Value, reader, DataType.Local));
            }
        }
        Assert.True(reader.EndOfJson);

        Assert.Equal(12, loaded.MajorVersion);
        ObmeLorPatch patch = loaded.Patches["Levels"];
        Assert.Equal("/data/Patches/Levels_3.unity3d", patch.LocalPath);
        Assert.Equal("http://patches.local/bbl/Levels_3.unity3d?v=2", patch.DownloadURL);
        Assert.Equal(2048, patch.FileSize);
        Assert.Equal(3, patch.Version);
        Assert.True(patch.NeedsDownload);
        // The stored checksum is the seeded CRC-32 (seed 31337) of these bytes.
        Assert.False(patch.HashInvalid(new byte[] { 1, 2, 3 }));
        Assert.True(patch.HashInvalid(new byte[] { 1, 2, 4 }));
    }

    [Fact]
    public void XpBarShowsProgressThroughTheLevelFromTheConfigCurve()
    {
        EngineHost.Reset();
        ExperienceManager.Init();
        UserStatisticsManager.Init();

        // The worked example in UIProfilePage: with base 100 and growth 1.5 a level spans 100 to
        // 250, and 160 experience fills 40% of it.
        InvokeStatic(typeof(ConfigDataManager), "RaiseFetchConfigDataSucceeded", new Dictionary<string, string>
        {
            { "accountLevelCap", "4" }, { "accountBaseXP", "100" }, { "accountXPGrowthRate", "1.5" },
            // The version gate listens to the same event once a login has run.
            { "androidGameVersion", "0" }
        });
        InvokeStatic(typeof(UserStatisticsManager), "HandleFetchUserStatisticsSucceeded",
            new Dictionary<Enums.UserStat, int> { { Enums.UserStat.xp, 160 } });

        var go = new GameObject("XP");
        go.SetActive(false);
        UIDisplayXPBar xpBar = go.AddComponent<UIDisplayXPBar>();
        Slider slider = new GameObject("Slider").AddComponent<Slider>();
        TestGame.SetField(xpBar, "_progressBar", slider);
        go.SetActive(true);
        EngineHost.Step();

        Assert.Equal(0.4f, slider.value, 3);
        Assert.Equal(2, ExperienceManager.PlayerCurrentLevel);
        Assert.Equal(475, ExperienceManager.ExperienceForLevel(4));
        Assert.Equal(4, ExperienceManager.LevelForExperience(100000));
        Assert.Equal(1, ExperienceManager.LevelForExperience(99));

        // The next fetch (after a match) keeps the earlier experience for the rewards screen.
        InvokeStatic(typeof(UserStatisticsManager), "HandleFetchUserStatisticsSucceeded",
            new Dictionary<Enums.UserStat, int> { { Enums.UserStat.xp, 300 } });
        Assert.Equal(160, ExperienceManager.PreviousPlayerExperience);
        Assert.Equal(300, ExperienceManager.PlayerExperience);
        Assert.Equal(3, ExperienceManager.PlayerCurrentLevel);
    }

    [Fact]
    public void GridSnapPicksTheCellWrappingNegativeCounts()
    {
        EngineHost.Reset();
        var go = new GameObject("Grid");
        go.SetActive(false);
        UIHorizontalScrollableClickableGrid grid = go.AddComponent<UIHorizontalScrollableClickableGrid>();
        grid.ScrollablesParent = new GameObject("Scrollables", typeof(RectTransform)).GetComponent<RectTransform>();
        grid.ScrollMask = new GameObject("Mask", typeof(RectTransform)).GetComponent<RectTransform>();
        grid.SourceGrid = new GameObject("Grid 0", typeof(RectTransform)).GetComponent<RectTransform>();
        grid.ScrollMask.sizeDelta = new Vector2(500f, 100f);
        grid.SourceGrid.sizeDelta = new Vector2(500f, 100f);
        grid.NumberOfCellsDisplayed = 5;
        // What SetupGrids sets for five sprites: five cells a grid, the middle one at index 2.
        TestGame.SetField(grid, "_cellsPerGrid", 5);
        TestGame.SetField(grid, "_middleCellSiblingIndex", 2);
        go.SetActive(true);

        int selected = -1;
        grid.CellSelected += index => selected = index;

        // Dragged three cells (of 100) to the right: the middle anchor sits one cell before cell
        // 0, which wraps to the last cell, 4.
        grid.ScrollablesParent.UpdateX(300f);
        grid.OnEndDrag(null);
        Assert.True(EngineHost.RunUntil(() => selected != -1, 2f));
        Assert.Equal(4, selected);

        // Nine cells to the right: seven before cell 0 wraps to 3.
        selected = -1;
        grid.ScrollablesParent.UpdateX(900f);
        grid.OnEndDrag(null);
        Assert.True(EngineHost.RunUntil(() => selected != -1, 2f));
        Assert.Equal(3, selected);
    }
}

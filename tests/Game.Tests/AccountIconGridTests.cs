using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using ObmeLor.Common;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The account icon grid (UIAccountIconGridController, filled by UIBaseProfileGridPopulator) through the game's own code
/// after the guest login: picking a cell equips the icon that cell shows.
/// </summary>
public class AccountIconGridTests
{
    /// <summary>A new UI object in the scene with its script, references set before it wakes.</summary>
    private static T SceneObject<T>(string name, System.Action<GameObject, T> wire) where T : MonoBehaviour
    {
        var go = new GameObject(name, typeof(RectTransform));
        go.SetActive(false);
        T script = go.AddComponent<T>();
        wire(go, script);
        go.SetActive(true);
        return script;
    }

    #region account icon grid

    /// <summary>
    /// An owned account icon the catalog could hold, with its sort order; the inventory holds it as a fetch leaves it.
    /// </summary>
    private static void AddOwnedAccountIcon(string gameItemId, string iconName, int sortOrder)
    {
        var icon = new AccountIconProfile { GameItemId = gameItemId, IconName = iconName, SortOrder = sortOrder };
        ProfileManager.Instance.AccountIcons.Add(gameItemId, icon);
        var inventory = (List<InventoryItem>)typeof(UserInventoryManager)
            .GetField("_usersInventory", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
        inventory.Add(new InventoryItem { GameItemId = gameItemId });
    }

    /// <summary>The icon grid as its prefab holds it: a populator filling an auto scaling grid with selectable cells.</summary>
    private static UIAccountIconGridController CreateAccountIconGrid()
    {
        var cellPrefab = new GameObject("IconCell", typeof(RectTransform));
        EngineHost.AddResource("GUI/IconCell", cellPrefab);
        Image display = cellPrefab.AddComponent<Image>();
        cellPrefab.AddComponent<Button>();
        var cell = cellPrefab.AddComponent<UIMultiStateSelectableCell>();
        TestGame.SetField(cell, "_displayImage", display);
        var states = new[] { new MultiStateHighlightActions(), new MultiStateHighlightActions() };
        foreach (MultiStateHighlightActions state in states)
        {
            TestGame.SetField(state, "_highlightsForState", new HighlightAction[0]);
        }
        TestGame.SetField(cell, "_highlightActions", states);

        UIAutoScalingGrid grid = SceneObject<UIAutoScalingGrid>("Grid", (go, g) => { });
        EngineHost.Step();
        UIBaseProfileGridPopulator populator = SceneObject<UIBaseProfileGridPopulator>("Populator", (go, p) =>
        {
            TestGame.SetField(p, "_cellPrefab", cellPrefab);
            TestGame.SetField(p, "_grid", grid);
        });
        return SceneObject<UIAccountIconGridController>("AccountIconGrid", (go, c) => TestGame.SetField(c, "_gridPopulator", populator));
    }

    [Fact]
    public void PickingAnAccountIconCellEquipsTheIconThatCellShows()
    {
        // Three owned icons; the catalog lists the one sorted last before the one sorted second.
        var sprites = new Dictionary<string, Sprite>();
        TestGame.LogInAsGuest("Tester", () =>
        {
            foreach (string iconName in new[] { "oliverStare_Icon", "late_Icon", "early_Icon" })
            {
                sprites[iconName] = new Sprite();
                EngineHost.AddResource("GUI/Icons/RewardIcons/" + iconName, sprites[iconName]);
            }
        });
        AddOwnedAccountIcon("lateIcon", "late_Icon", 5);
        AddOwnedAccountIcon("earlyIcon", "early_Icon", 1);

        CreateAccountIconGrid();
        EngineHost.Step();

        // The player taps the cell that shows the icon sorted second.
        UIMultiStateSelectableCell earlyCell = Object.FindObjectsOfType<UIMultiStateSelectableCell>()
            .Single(c => c.GetComponent<Image>().sprite == sprites["early_Icon"]);
        earlyCell.GetComponent<Button>().onClick.Invoke();

        Assert.Equal("earlyIcon", LoadoutManager.Instance.EquippedAccountIcon.GameItemId);
    }

    [Fact]
    public void AGridOpenedByAPlayerWhoOwnsNoIconSelectsNone()
    {
        TestGame.LogInAsGuest("Tester");
        var inventory = (List<InventoryItem>)typeof(UserInventoryManager)
            .GetField("_usersInventory", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
        inventory.RemoveAll(item => ProfileManager.Instance.AccountIcons.ContainsKey(item.GameItemId));
        AccountIconProfile equipped = LoadoutManager.Instance.EquippedAccountIcon;

        string log = TestGame.Log(() =>
        {
            CreateAccountIconGrid();
            EngineHost.Step();
        });

        Assert.DoesNotContain("Exception", log);
        Assert.Same(equipped, LoadoutManager.Instance.EquippedAccountIcon);
    }

    #endregion
}

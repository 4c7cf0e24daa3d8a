/*
 * Keeps a list of augment pages and the index of the selected page, reached through a lazily
 * created shared Instance. Every profile operation, and the apply and reset calls, first get the
 * page from GetCurrentPage and then hand the work to that page. Changing the selection therefore
 * changes which page they act on. An empty list gets a default page on demand, and
 * ClearAugmentPages returns to that empty state.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

public class AugmentManager
{
    #region FIELDS

    /// <summary>
    /// AddPage refuses to grow the list past this many pages.
    /// </summary>
    public const int MAX_NUMBER_OF_PAGES = 10;

    private List<AugmentPage> _augmentPages;

    /// <summary>
    /// Starts at 0, which is the slot where GetCurrentPage places its default page on an empty
    /// list.
    /// </summary>
    private int _currentPageIndex;

    #endregion

    #region PROPERTIES

    private static AugmentManager _instance = null;
    public static AugmentManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new AugmentManager();
            }

            return _instance;
        }
    }

    #endregion

    #region CONSTRUCTORS

    public AugmentManager()
    {
        _augmentPages = new List<AugmentPage>();
    }

    #endregion

    public List<AugmentPage> AugmentPages { get { return _augmentPages; } }

    /// <summary>
    /// A valid index returns that page. On an empty list, "Page 1" is added and returned, and index
    /// 0 keeps selecting it. A non-empty list with an out-of-range index yields null.
    /// </summary>
    public AugmentPage GetCurrentPage()
    {
        if (_augmentPages != null &&
            _currentPageIndex >= 0 &&
            _currentPageIndex < _augmentPages.Count)
            return _augmentPages[_currentPageIndex];

        if (_augmentPages != null && _augmentPages.Count == 0)
        {
            var page = new AugmentPage("Page 1");
            _augmentPages.Add(page);
            return page;
        }

        return null;
    }

    public void SetCurrentPage(int index)
    {
        // An index at or beyond the page count is ignored, and the previous selection is kept.
        if (_augmentPages != null && index < _augmentPages.Count)
            _currentPageIndex = index;
    }

    public void SetCurrentPageByName(string pageName)
    {
        if (_augmentPages == null) return;

        // The first page with a matching name wins. No match leaves the selection unchanged.
        for (int i = 0; i < _augmentPages.Count; i++)
        {
            if (_augmentPages[i].Name == pageName)
            {
                _currentPageIndex = i;
                return;
            }
        }
    }

    /// <summary>
    /// Returns the new page's index, or -1 once MAX_NUMBER_OF_PAGES pages exist. The selection does
    /// not move to the new page.
    /// </summary>
    public int AddPage(AugmentPage page)
    {
        if (_augmentPages.Count >= MAX_NUMBER_OF_PAGES)
            return -1;

        _augmentPages.Add(page);

        return _augmentPages.Count - 1;
    }


    public bool AddAugmentProfile(AugmentProfile profile, int index = -1, Enums.AugmentCategory forceGeneralPage = Enums.AugmentCategory.General)
    {
        var page = GetCurrentPage();

        if (page == null || profile == null)
        {
            Logger.Debug("invalid data");
            return false;
        }

        // make a copy of the profile to avoid edting the original
        // would break for things like lifemastery
        profile = new AugmentProfile(profile);

        switch (profile.Category)
        {
            case Enums.AugmentCategory.Character:
                return page.AddCharacterAugment(profile, index);

            case Enums.AugmentCategory.Weapon:
                return page.AddWeaponAugment(profile, index);

            // A General profile goes to the list named by forceGeneralPage. With the default
            // value, it logs an error and the method returns false.
            case Enums.AugmentCategory.General:
                if (forceGeneralPage == Enums.AugmentCategory.Character)
                    return page.AddCharacterAugment(profile, index);
                if (forceGeneralPage == Enums.AugmentCategory.Weapon)
                    return page.AddWeaponAugment(profile, index);
                Debug.LogError("General Category is not supported");
                break;
        }

        return false;
    }

    public bool RemoveAugmentProfile(AugmentProfile profile, Enums.AugmentCategory category, int index = -1)
    {
        var page = GetCurrentPage();
        if (page == null || profile == null)
            return false;

        switch (category)
        {
            case Enums.AugmentCategory.Character:
                return page.RemoveCharacterAugment(profile, index);

            case Enums.AugmentCategory.Weapon:
                return page.RemoveWeaponAugment(profile, index);

            // Both removals run before their results are combined, so the profile is taken out of
            // both lists, with no index passed. The result is true if either removal succeeded.
            case Enums.AugmentCategory.General:
                var isCharacterAugmentRemoved = page.RemoveCharacterAugment(profile);
                var isWeaponAugmentRemoved = page.RemoveWeaponAugment(profile);

                return isCharacterAugmentRemoved || isWeaponAugmentRemoved;
        }

        return false;
    }

    public void ApplyAugments()
    {
        var page = GetCurrentPage();

        if (page == null)
            return;

        page.ApplyAugments();
    }

    /// <summary>
    /// Reset all applied augments
    /// </summary>
    /// <param name="didAbilityChange">used to determine if spells should be rehooked</param>
    /// <param name="resetAll">if true,  will delete all page data</param>
    public void ResetAugments(bool didAbilityChange, bool resetAll = false)
    {
        var page = GetCurrentPage();

        if (page == null)
            return;

        page.ResetAugments(didAbilityChange, resetAll);

        // A partial reset reapplies the page's augments right away. A full reset is not followed
        // by ApplyAugments.
        if (!resetAll)
        {
            page.ApplyAugments();
        }
    }

    public void ClearAugmentPages()
    {
        _augmentPages.Clear();
        // Setting the index back to 0 lets the next GetCurrentPage create a fresh default page.
        _currentPageIndex = 0;
    }
}

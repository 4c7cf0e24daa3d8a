/*
 * Fills one Text with news. It shows a loading line first and stops with a no-news message if the
 * feed list is empty. Otherwise it drops feeds for other game ids, sorts oldest first by parsed
 * creation date, and appends three sections in order. Active type 3 feeds come first with no
 * heading, then active type 2 feeds under a maintenance heading, then active, unexpired type 1
 * feeds under an events heading.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;

public class NewsPanel : MonoBehaviour
{
	#region Private const Variables

	private const string LOADING_MESSAGE = "Loading News. . .";
    private const string NO_NEWS_TITLE = "[00ff00]No News[-]";
    private const string NO_NEWS_BODY = "Check back soon.";
    private const string NEWS_FEED_FORMAT = "{0} \n{1} \n\n";
    private const string NEWS_FEED_TEXT_NULL = "News feed text is null! fix it";
    private const string MAINTENANCE_TAG = "[00ff00]Maintenance:[-]\n";
    private const string EVENTS_TAG = "[00ff00]Events:[-]\n";
    private const string NO_NEW_EVENTS_TEXT = "No new events, check back soon.";
    /// <summary>
    /// An event is removed once its creation date plus this many days has passed. For example, one
    /// created 8 days ago is dropped and one created 6 days ago is shown.
    /// </summary>
    private const int DAYS_NEWS_EXPIRES = 7;
    private const int GAME_ID = 13;

	#endregion
	#region Private SerializeFields	
	
	#endregion
	#region Private Variables

    [SerializeField] private Text _newsFeedText;
    private List<NewsFeedEntity> _newsFeeds;

	#endregion
	#region Public Variables
    public event Action<int> UpdatedNewsFeedNotifications;
	
	#endregion

	private IEnumerator Start()
	{
        _newsFeedText.text = LOADING_MESSAGE;

        _newsFeeds = new List<NewsFeedEntity>();

	    // An empty or null list ends the coroutine with the no-news text in place of the loading
	    // line.
	    if (_newsFeeds == null || _newsFeeds.Count <= 0)
	    {
            _newsFeedText.text = string.Format(NEWS_FEED_FORMAT, NO_NEWS_TITLE, NO_NEWS_BODY);
            yield break;
	    }

        _newsFeeds.RemoveAll(NotOurGamePredicate);
        _newsFeeds.Sort(SortNewsFeedCreationDate);

        UpdateNotifications();

        // The loading text is cleared here because every section after this appends with +=.
        _newsFeedText.text = string.Empty;

        DisplayAds();
        DisplayMaintenance();
        // This must run last, because DisplayNonExpiredEvents removes entries from _newsFeeds
        // itself.
        DisplayNonExpiredEvents();
	}

    private void UpdateNotifications()
    {
    }

    private void DisplayAds()
    {
        if (_newsFeedText == null)
        { 
            Logger.Error(NEWS_FEED_TEXT_NULL);
            return;
        }

        foreach (var item in _newsFeeds)
        {
            if (item.NewsFeedTypeId != 3 || !item.IsActive) 
                continue;

            _newsFeedText.text += string.Format(NEWS_FEED_FORMAT, item.Title, item.Body);
        }
    }

    private void DisplayMaintenance()
    {
        if (_newsFeeds == null)
        {
            Logger.Error(NEWS_FEED_TEXT_NULL);
            return;
        }

        _newsFeedText.text += MAINTENANCE_TAG;

        foreach (var item in _newsFeeds)
        {
            if (item.NewsFeedTypeId != 2 || !item.IsActive) 
                continue;

            _newsFeedText.text += string.Format(NEWS_FEED_FORMAT, item.Title, item.Body);
        }
    }

    private void DisplayNonExpiredEvents()
    {
        // This is the same list object, not a copy, so RemoveAll shrinks _newsFeeds as well.
        var eventNewsFeeds = _newsFeeds;
        eventNewsFeeds.RemoveAll(EventExpiredPredicate);

        if (_newsFeedText == null)
        {
            Logger.Error(NEWS_FEED_TEXT_NULL);
            return;
        }

        _newsFeedText.text += EVENTS_TAG;

        // The no-events line appears only when no unexpired type 1 feed survives, and surviving
        // inactive events print nothing.
        if (eventNewsFeeds.Count <= 0)
        {
            _newsFeedText.text += NO_NEW_EVENTS_TEXT;
        }
        else
        {
            foreach (var item in eventNewsFeeds)
            {
                if (item.IsActive)
                    _newsFeedText.text += string.Format(NEWS_FEED_FORMAT, item.Title, item.Body);
            }
        }
    }

    /// <summary>
    /// Returns true, meaning remove, for every non-event type and for events whose creation date
    /// plus seven days is earlier than the local time now. DateTime.Parse throws if CreateDate
    /// cannot be parsed.
    /// </summary>
    private bool EventExpiredPredicate(NewsFeedEntity newsFeed)
    {
        if (newsFeed.NewsFeedTypeId != 1)
            return true;

        var date = DateTime.Parse(newsFeed.CreateDate);
        date = date.AddDays(DAYS_NEWS_EXPIRES);

        if (DateTime.Now > date)
            return true;

        return false;
    }

    /// <summary>
    /// This is an ascending comparison, so Sort puts the oldest feeds first, and unparsable dates
    /// throw here as well.
    /// </summary>
    private int SortNewsFeedCreationDate(NewsFeedEntity x, NewsFeedEntity y)
    {
        var date1 = DateTime.Parse(x.CreateDate);
        var date2 = DateTime.Parse(y.CreateDate);

        return date1.CompareTo(date2);
    }

    /// <summary>
    /// Returns true, meaning remove, for any feed whose GameId differs from GAME_ID.
    /// </summary>
    public static bool NotOurGamePredicate(NewsFeedEntity entity)
    {
        if (entity.GameId != GAME_ID)
            return true;

        return false;
    }

}

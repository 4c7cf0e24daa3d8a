/*
 * Shows a default message in a label, then shows news feed bodies in turn, moving to the next body
 * each time ITweenEnded runs and wrapping to the first after the last. Start keeps only feeds that
 * pass the game check, are active and are at or above the serialized priority.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class NewsTicker : MonoBehaviour
{
    //---Serialized Private Variables---//
    [SerializeField]
    private string _defaultMessage = "Welcome to Battle Bears Ultimate!";
    [SerializeField]
    private Text _label;
    [SerializeField]
    private int _newsPriority;

    //---Private Variables---//
    private List<NewsFeedEntity> _newsFeeds;
    private int _currentIndex;

    //---PRIVATE METHODS---//
    //---Life-Cycle Methods---//
    private void Start()
    {
        _currentIndex = 0;
        _label.text = _defaultMessage;

        List<NewsFeedEntity> newsFeeds = new List<NewsFeedEntity>();
        if(newsFeeds != null)
        {
            _newsFeeds = new List<NewsFeedEntity>(newsFeeds);
            // The filters run on a copy, so the source list is left unchanged.
            _newsFeeds.RemoveAll(NewsPanel.NotOurGamePredicate);
            _newsFeeds.RemoveAll(PriorityPredicate);
            _newsFeeds.RemoveAll(IsInactive);

            if (_newsFeeds.Count > 0)
            {
                _label.text = _newsFeeds[_currentIndex].Body;
            }
        }
        else
        {
            _newsFeeds = new List<NewsFeedEntity>();
        }
    }

    private void ITweenEnded()
    {
        // With three feeds the index goes 1, 2, then wraps from 3 to 0. With no feeds the label
        // keeps the default message.
        _currentIndex++;
        if (_newsFeeds != null && _newsFeeds.Count > 0)
        {
            if(_currentIndex < _newsFeeds.Count)
            {
                _label.text = _newsFeeds[_currentIndex].Body;
            }
            else
            {
                _currentIndex = 0;
                _label.text = _newsFeeds[_currentIndex].Body;
            }
        }
    }

    /// <summary>
    /// Returns true, which marks the entry for removal, for entries below _newsPriority. With a
    /// threshold of 3, priority 2 is removed and priority 3 is kept.
    /// </summary>
    private bool PriorityPredicate(NewsFeedEntity entity)
    {
        if(entity.Priority >= _newsPriority)
        {
            return false;
        }
        return true;
    }

    private bool IsInactive(NewsFeedEntity entity)
    {
        return !entity.IsActive;
    }
}

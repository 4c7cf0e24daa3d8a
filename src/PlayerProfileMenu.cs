/*
 * Extends the stats display into a menu for another player's profile, found by profile, name or
 * user id, with buttons for mail, clan invites and friends. Both Populate overloads record the
 * name and id and then call SetupMenu. SetupMenu shows the loading state, fills the stats when a
 * profile exists or builds a minimal one from the name and id, and then sets which buttons show.
 * Button handlers read _profile first and fall back to the stored id and name.
 */
using UnityEngine;

public class PlayerProfileMenu : PlayerStatsDisplay 
{
    private const string SEND_MAIL_TO_USER_ID = "SendMailToUserId";
    private const string CLAN_INVITE_SENT = "Successfully sent clan invite!";
    private const float FADE_OUT_DESTROY_MENU_TIME = 0.2f;
    private const string FRIEND_INVITE_SUCCESS = "Invite sent.";
    private const string SPLIT_STRING = ":";

    //---Serialized Private Variables---//
    [SerializeField]
    private GameObject _sendMailPrefab;
    [SerializeField]
    private GameObject _removeFriendPrefab; 
    [SerializeField]
    private GameObject _removeFriendButton; 
    [SerializeField]
    private GameObject _addFriendButton;
    [SerializeField]
    private GameObject _sendClanInviteButton;
    [SerializeField]
    private GameObject _sendingInviteText;

    //---Private Variables---//
    private PlayerStatsProfile _profile;
    private string _userId;
    private string _name = string.Empty;

    //---PUBLIC METHODS---//
    public override void Populate(PlayerStatsProfile profile)
    {
        _name = profile.GamerTag;
        _userId = profile.UserId;
        SetupMenu(profile);
    }

    public void Populate(string playerName, string userId = "")
    {
        _name = playerName;
        _userId = userId;
        // An empty userId means the profile is looked up by name; otherwise it is looked up by id.
        if(userId == string.Empty)
        {
            SetupMenu(PlayerInfoManager.Instance.GetPlayerStatsProfile(playerName));
        }
        else
        {
            SetupMenu(PlayerInfoManager.Instance.GetPlayerStatsProfile(userId));
        }
    }

    //---PRIVATE METHODS---//
    private void SetupMenu(PlayerStatsProfile profile)
    {
        // The loading state comes first. base.Populate turns the stats grid back on only for a
        // non-null profile, so a profile that isn't found leaves the loading view showing.
        SetLoadingProfile();
        _profile = profile;
        SetName(_name);

        if (_profile != null)
        {
            base.Populate(_profile);
        }
        else if (!ObmeLorStringUtils.IsNullOrEmpty(_name))
        {
            // The minimal profile built here lets the mail and clan invite handlers use the name
            // and id even when no stats were found.
            _profile = new PlayerStatsProfile();
            _profile.UserId = _userId;
            _profile.GamerTag = _name;
        }
        
        InitializeButtons();
    }

    private void InitializeButtons()
    {
        bool isFriend = false; 
        bool isClanMember = CheckIfClanMember();

        // A case-insensitive match with the signed-in user's gamer tag hides both friend buttons
        // on the player's own profile.
        if (UserManager.CurrentUser.GamerTag.ToLower() == _name.ToLower())
        {
            _removeFriendButton.TrySetActive(false);
            _addFriendButton.TrySetActive(false);
        }
        else
        {
            _removeFriendButton.TrySetActive(isFriend);
            _addFriendButton.TrySetActive(!isFriend);
        }
        
        _sendClanInviteButton.TrySetActive(!isClanMember);
    }

    private bool CheckIfClanMember()
    {
        return false;
    }

    #region Send Mail
    //---PRIVATE METHODS---//
    private void SendMailPressed()
    {
        // _profile is null only when there was no profile and no name, so the id fallback covers
        // an id with an empty name.
        if (_profile != null)
        {
            SendMail(_profile.UserId, _profile.GamerTag);
        }
        else if (!string.IsNullOrEmpty(_userId))
        {
            SendMail(_userId, _name);
        }
    }

    private void SendMail(string userId, string userName)
    {
        if (_sendMailPrefab != null)
        {
            GameObject sendMailObject = UIElementSpawner.CreateElementRenderedOnTop(_sendMailPrefab, UICanvasType.Main, string.Empty, null);
            if (sendMailObject != null)
            {
                MessageController messageController = sendMailObject.GetComponent<MessageController>();
                if (messageController != null)
                {
                    messageController.ToUserId = userId;
                    messageController.ToUserName = userName;
                }
            }
        }
        // The menu is destroyed after a short delay whether or not the mail window was created.
        Destroy(gameObject, FADE_OUT_DESTROY_MENU_TIME);
    }
    #endregion

    #region Send Clan Invite
    //---PRIVATE METHODS---//
    private void SendClanInvitePressed()
    {
        // Unlike SendMail, a profile whose id is empty also falls through to the stored id.
        if (_profile != null && !string.IsNullOrEmpty(_profile.UserId))
        {
            SendClanInvite(_profile.UserId);
        }
        else if (!string.IsNullOrEmpty(_userId))
        {
            SendClanInvite(_userId);
        }
    }

    private void SendClanInvite(string userId)
    {
    }

    #endregion

    #region Send Friend Invite

    //---PRIVATE METHODS---//
    private void SendFriendInvitePressed()
    {
        ShowSendingInviteText();
    }

    private void ShowAddFriendButton()
    {
        _addFriendButton.TrySetActive(true);
        _removeFriendButton.TrySetActive(false);
        _sendingInviteText.TrySetActive(false);
    }

    /// <summary>
    /// Hides the add button while an invite is pending. ShowAddFriendButton brings it back and
    /// hides the status text.
    /// </summary>
    private void ShowSendingInviteText()
    {
        _addFriendButton.TrySetActive(false);
        _sendingInviteText.TrySetActive(true);
    }

    #endregion

    #region Remove Friend

    //---PRIVATE METHODS---//
    private void RemoveFriendPressed()
    {
    }

    private void RemoveFriendSuccess(string message)
    {
        ShowAddFriendButton();
    }

    #endregion
}

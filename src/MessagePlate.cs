/*
 * One row in a message list that stands either for a MessageEntity or for a clan invite. The typed
 * Populate overloads store the entity and its delete callback, then fill the sender and subject
 * through the string overload. A message also picks the read or unread background from its status.
 * Opening a message row spawns a read-only MessageController popup, and deleting calls the
 * callback that matches the stored entity.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class MessagePlate : MonoBehaviour
{
	#region Private const Variables
	private const string CLAN_INVITE_SUBJECT_TEXT = "Join our Clan!";
	
	#endregion
	#region Private SerializeFields	
	[SerializeField] private Text _senderName;
	[SerializeField] private Text _subjectText;
    [SerializeField] private GameObject _newMessageBackground;
    [SerializeField] private GameObject _readMessageBackground;
    [SerializeField] private GameObject _messagePopPrefab;
    [SerializeField] private GameObject _clanInfoPopupPrefab;
    #endregion
    #region Private Variables
    private MessageEntity _message;
    private ClanEntity _clanInvite;
    private Action<MessageEntity> _messageDeletedCallback;
    private Action<ClanEntity> _clanInviteDeleteCallback;

    #endregion
    #region Public Variables
    /// <summary>
    /// The MessageEntity that this prefab is representing
    /// </summary>
    public MessageEntity Message { get { return _message; } }
    /// <summary>
    /// This is null for rows populated from a MessageEntity.
    /// </summary>
    public ClanEntity ClanInvite { get { return _clanInvite; } }
    #endregion

	public void Populate(string senderName, string subject)
	{
		_senderName.text = senderName;
		_subjectText.text = subject;
    }

    public void Populate(MessageEntity message, Action<MessageEntity> messageDeletedCallback)
    {
        _messageDeletedCallback = messageDeletedCallback;

	    _message = message;

	    // Only the Opened status counts as read, and every other status shows the new-message
	    // background.
	    SetBackground((message.MessageStatus == MessageStatus.Opened));
	    Populate(_message.FromGamerTag, message.Subject);
    }

    public void Populate(ClanEntity clanInvite, Action<ClanEntity> clanInviteDeleteCallback)
    {
        _clanInviteDeleteCallback = clanInviteDeleteCallback;

        _clanInvite = clanInvite;
        // A clan invite shows the clan name in the sender slot with a fixed subject line.
        Populate(clanInvite.Name, CLAN_INVITE_SUBJECT_TEXT);
	}

    /// <summary>
    /// Does nothing for clan-invite rows, because _message is set only by the message overload. The
    /// popup goes on the Popup canvas with canEdit false, so its subject and body colliders are
    /// disabled.
    /// </summary>
    private void MessageOpened()
    {
        if (_message == null) return;

        var messagePop = UIElementSpawner.CreateElementRenderedOnTop(_messagePopPrefab, UICanvasType.Popup);
        if (messagePop == null) return;
        var messageController = messagePop.GetComponent<MessageController>();
        if (messageController == null) return;

        messageController.DisplayMessage(_message, false);
    }

    /// <summary>
    /// If a message and its callback are both present, the message is reported. Otherwise the clan
    /// invite is reported, but only when it and its callback are both set.
    /// </summary>
    private void MessageDeleted()
    {
        if (_messageDeletedCallback != null && _message != null)
        {
            _messageDeletedCallback(_message);
        }
        else if (_clanInvite != null && _clanInviteDeleteCallback != null)
        {
            _clanInviteDeleteCallback(_clanInvite);
        }
    }

    private void SetBackground(bool read)
    {
        _newMessageBackground.TrySetActive(!read);
        _readMessageBackground.TrySetActive(read);
    }
}

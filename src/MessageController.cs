/*
 * Controls a message popup that works either as a compose form or as a read-only view of a
 * received message. Awake caches the InputFields on the subject and body Text objects and puts the
 * popup into compose mode with EnableSendMessage. DisplayMessage then switches it to reading mode,
 * swapping the send button for reply, or for the clan invite button on clan invites, and fills in
 * the message. Setting ToUserName also writes the name into the sender label. Blocking and
 * unblocking both go through a two-option confirmation popup.
 */
using UnityEngine;
using UnityEngine.UI;

public class MessageController : MonoBehaviour
{
	#region Private const Variables
	private const string SUBJECT_FIELD = "Subject Field";
	private const string MESSAGE_BODY = "Message Body";
    private const string CONFIRM_BUTTON_TEXT = "Block";
	#endregion
	#region Private SerializeFields	
	/// <summary>
	/// In compose mode this label shows the recipient, and in reading mode it shows the sender's
	/// gamer tag.
	/// </summary>
	[SerializeField] private Text _senderName;
	[SerializeField] private Text _subjectName;
	[SerializeField] private Text _messageBody;
    [SerializeField] private GameObject _reportPlayerConfirmationPrfab;
    [SerializeField] private GameObject _reportMenuPrefab;
    [SerializeField] private GameObject _sendButton;
	[SerializeField] private GameObject _replyButton;
	[SerializeField] private GameObject _blockButton;
	[SerializeField] private GameObject _unblockButton;
    [SerializeField] private GameObject _sendClanInviteButton;
	#endregion
	#region Private Variables
    /// <summary>
    /// These are looked up on the subject and body Text objects in Awake and stay null if those
    /// Texts are unassigned.
    /// </summary>
    private InputField _subjectInput;
    private InputField _messageBodyInput;
    private string _toUserName;
	
	#endregion
	#region Public Variables
	public string ToUserId { get; set; }
    public string ToUserName
    {
        get { return _toUserName; }
        set
        {
            _toUserName = value;
            _senderName.text = _toUserName;
        }
    }
    #endregion

	private void Awake()
	{
        if(_subjectName != null)
            _subjectInput = _subjectName.GetComponent<InputField>();

	    if (_messageBody != null)
            _messageBodyInput = _messageBody.GetComponent<InputField>();

        _sendClanInviteButton.TrySetActive(false);
        EnableSendMessage();
	}

    private void Start()
    {
        SetBlockButtonStates();
    }

    /// <summary>
    /// Both input fields are disabled whatever canEdit is. Only canEdit false goes on to disable
    /// the subject and body colliders, because true returns before that step.
    /// </summary>
    public void DisplayMessage(MessageEntity message, bool canEdit = true)
	{
		_sendButton.TrySetActive(false);
	    _replyButton.TrySetActive(true);

        if(_subjectInput != null)
             _subjectInput.enabled = false;

        if (_messageBodyInput != null)
            _messageBodyInput.enabled = false;

	    // The sender id is stored as a string in ToUserId.
	    ToUserId = message.From.ToString();
		SetBlockButtonStates();

        // A clan invite overrides the buttons set above, so only the clan invite button is left
        // shown.
        if (message.MessageType == MessageType.ClanInvite)
        {
            _sendClanInviteButton.TrySetActive(true);
            _replyButton.TrySetActive(false);
            _sendButton.TrySetActive(false);
        }
	    
	    _senderName.text = message.FromGamerTag;
	    _subjectName.text = message.Subject;
	    _messageBody.text = message.Message;

	    if (canEdit)
	        return;

        if (_subjectName != null && _subjectName.GetComponent<Collider>() != null)
            _subjectName.GetComponent<Collider>().enabled = false;

        if (_messageBody != null && _messageBody.GetComponent<Collider>() != null)
            _messageBody.GetComponent<Collider>().enabled = false;
    }

    private void SetBlockButtonStates()
    {

    }

    /// <summary>
    /// Shows an error popup and stops if the subject or body is empty. When both are filled, the
    /// popup destroys its own GameObject. Both InputFields must have been found in Awake.
    /// </summary>
    private void SendUserMessage()
    {
        if (string.IsNullOrEmpty(_subjectInput.text))
        {
            UIConfirmMenu.CreateErrorPopup("Message subject cannot be empty", null, "Ok");
            return;
        }

        if (string.IsNullOrEmpty(_messageBodyInput.text))
        {
            UIConfirmMenu.CreateErrorPopup("Message body cannot be empty", null, "Ok");
            return;
        }

        Destroy(gameObject);
    }

	/// <summary>
	/// If no recipient name is set, this keeps whatever the sender label already shows. It then
	/// writes placeholder subject and body text, enables the colliders and inputs, and leaves the
	/// send button as the only visible action.
	/// </summary>
	private void EnableSendMessage()
	{
        if (_toUserName.IsNullOrEmpty())
            _toUserName = _senderName.text;

        _senderName.text = _toUserName;
        _subjectName.text = SUBJECT_FIELD;
        _messageBody.text = MESSAGE_BODY;

        if (_subjectName != null && _subjectName.GetComponent<Collider>() != null)
            _subjectName.GetComponent<Collider>().enabled = true;

        if (_messageBody != null && _messageBody.GetComponent<Collider>() != null)
            _messageBody.GetComponent<Collider>().enabled = true;

        if(_subjectInput != null)
            _subjectInput.enabled = true;

        if(_messageBodyInput != null)
            _messageBodyInput.enabled = true;

		_sendButton.TrySetActive(true);
        _replyButton.TrySetActive(false);
		_replyButton.TrySetActive(false);
		_blockButton.TrySetActive(false);
	    _sendClanInviteButton.TrySetActive(false);
	}

    private void ReportPlayer()
    {
        // The sender's name is wrapped in a color markup tag. Confirming calls
        // BlockUserCommunication, and the confirm button reads Block.
        UIConfirmMenu.CreateTwoOptionsPopup("Are you sure you would like to block messages from [ff0000]" + _senderName.text + "[-]?", BlockUserCommunication, null, CONFIRM_BUTTON_TEXT);
    }

    private void UnblockPlayer()
    {
        // Confirming calls UnblockUserCommunication, and the popup's default confirm label is
        // used.
        UIConfirmMenu.CreateTwoOptionsPopup("Are you sure you want to allow messages from this player?", UnblockUserCommunication, null);
    }

    private void BlockUserCommunication()
    {

    }

    private void UnblockUserCommunication()
    {

    }

    private void AcceptRequest()
    {
    }
}

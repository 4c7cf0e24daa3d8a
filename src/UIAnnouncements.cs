/*
 * Fills a text field with the announcement message from config data and wires a button that opens
 * the configured feedback address through Application.OpenURL.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIAnnouncements : UIBaseComponentController
{
    #region Inspector Variables

    [SerializeField]
    private Text _announcementMessage;

    [SerializeField]
    private Button _feedbackButton;

    #endregion

    #region Init

    #region UIBasePopup

    private void Awake()
    {
        // The text is read once in Awake; nothing here updates it afterwards.
        _announcementMessage.text = ConfigDataManager.GetConfigData(Enums.ConfigDataKeys.announcementMessage);
        _feedbackButton.onClick.AddListener(SendFeedback);
    }

    #endregion

    #endregion

    #region Private Functions

    private void SendFeedback()
    {
        Application.OpenURL(ConfigDataManager.GetConfigData(Enums.ConfigDataKeys.feedbackURL));
    }

    #endregion

}

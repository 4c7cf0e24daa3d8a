/*
 * Builds a mailto link that reports a player and opens it through Application.OpenURL. Initialize
 * runs from Awake with a default name and can be called again with a real one. It stores the name,
 * sets the title and picks the subject. SendReportButtonPress then builds the body from the
 * checked reasons and any typed details, escapes the subject and body, and opens the link.
 */
using UnityEngine;
using UnityEngine.UI;

public class ReportInfoMenu : MonoBehaviour
{
    //---Constants---//
    private const string MAILTO_URL_FORMAT = "mailto:{0}?subject={1}&body={2}";
    private const string DEFAULT_EMAIL_ADDRESS = "playerreports@support.example";
    private const string DEFAULT_EMAIL_SUBJECT = "Player Report";
    private const string SPAMMING_DESCRIPTION = "- Spamming\n";
    private const string INTENTIONAL_SUICIDES_DESCRIPTION = "- Intentional Suicides\n";
    private const string SEXUAL_ADVANCES_PROPOSITIONS_DESCRIPTION = "- Sexual Advances / Propositions\n";
    private const string HACKING_GLITCHING_DESCRIPTION = "- Hacking / Glitching\n";
    private const string OTHER_DETAILS_DESCRIPTION = "\nOther details:\n";

    //---Serialized Private Variables---//
    [SerializeField]
    private string _emailAddress = DEFAULT_EMAIL_ADDRESS;
    [SerializeField]
    private string _emailSubjectFormat = "Player Report - {0}";
    [SerializeField]
    private string _emailBodyIntro = "I would like to report the following player for the following:";
    [SerializeField]
    private Text _reportInfoTitleLabel;
    [SerializeField]
    private Text _reportDescriptionLabel;
    [SerializeField]
    private Toggle _spammingCheckbox;
    [SerializeField]
    private Toggle _intentionalSuicidesCheckbox;
    [SerializeField]
    private Toggle _sexualAdvancesPropositionsCheckbox;
    [SerializeField]
    private Toggle _hackingGlitchingCheckbox;

    //---Private Variables---//
    private string _playerName;
    private string _emailSubject;
    private string _emailBody;
    private string _originalDescriptionLabelText;

    //---PRIVATE METHODS---//
    //---Life Cycle Methods---//
    private void Awake()
    {
        Initialize();
    }

    //---PUBLIC METHODS---//
    public void Initialize(string playerName = "UNKNOWN")
    {
        // Each call records the label's current text as the default, which CreateEmail uses to
        // tell typed details from untouched text.
        _originalDescriptionLabelText = _reportDescriptionLabel.text;
        _playerName = playerName;
        SetTitleText(_playerName);

        // Empty serialized values fall back to the constants, so the link always has an address
        // and a subject.
        if (string.IsNullOrEmpty(_emailAddress))
        {
            _emailAddress = DEFAULT_EMAIL_ADDRESS;
        }

        if (string.IsNullOrEmpty(_emailSubjectFormat))
        {
           _emailSubject = DEFAULT_EMAIL_SUBJECT;
        }
        else
        {
           // The format's {0} receives the player name, so "Player Report - {0}" with ABC gives
           // "Player Report - ABC".
           _emailSubject = string.Format(_emailSubjectFormat, _playerName);
        }
    }

    //---PRIVATE METHODS---//
    private void SetTitleText(string text)
    {
        _reportInfoTitleLabel.text = text;
    }

    private string CreateEmail()
    {
        // The body is rebuilt from the intro on each call, so pressing the button again does not
        // pile up text.
        _emailBody = _emailBodyIntro;
        _emailBody += "\n\n";
        _emailBody += string.Format("Player Name: {0}", _playerName);
        _emailBody += "\n\n";
        _emailBody += "Reason:";
        _emailBody += "\n";

        if (_spammingCheckbox != null && _spammingCheckbox.isOn)
        {
            _emailBody += SPAMMING_DESCRIPTION;
        }

        if (_intentionalSuicidesCheckbox != null && _intentionalSuicidesCheckbox.isOn)
        {
            _emailBody += INTENTIONAL_SUICIDES_DESCRIPTION;
        }

        if (_sexualAdvancesPropositionsCheckbox != null && _sexualAdvancesPropositionsCheckbox.isOn)
        {
            _emailBody += SEXUAL_ADVANCES_PROPOSITIONS_DESCRIPTION;
        }

        if (_hackingGlitchingCheckbox != null && _hackingGlitchingCheckbox.isOn)
        {
            _emailBody += HACKING_GLITCHING_DESCRIPTION;
        }

        // Details are added only when the label holds non-empty text that differs from what
        // Initialize recorded.
        if (_reportDescriptionLabel != null
            && !string.IsNullOrEmpty(_reportDescriptionLabel.text)
            && _reportDescriptionLabel.text != _originalDescriptionLabelText)
        {
            _emailBody += OTHER_DETAILS_DESCRIPTION + _reportDescriptionLabel.text;
        }

        // Only the subject and body are escaped; the address is inserted unchanged.
        return string.Format(MAILTO_URL_FORMAT, _emailAddress, ObmeLorStringUtils.EscapeURL(_emailSubject), ObmeLorStringUtils.EscapeURL(_emailBody));
    }

    private void SendReportButtonPress()
    {
        Application.OpenURL(CreateEmail());
    }
}

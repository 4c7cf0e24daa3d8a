/*
 * Runs a polling loop from Awake that alternately calls the clan invite and user message checks.
 * The instance is created on first access. The user message check proceeds only when the player is
 * logged in, the game is at the main menu, and at least 60 seconds have passed since it last ran.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MessageUpdateService : MonoBehaviour {
  public event Action OnMessagesUpdated;

  private const float UPDATE_DURATION = 240f;
  private const float DELAY_BETWEEN_CALLS = 30f;
  private const float MINIMUM_MESSAGE_UPDATE_DELAY = 60f;

  private static MessageUpdateService _instance;
  /// <summary>
  /// On first access this creates a GameObject with this component and caches it, so later calls
  /// return the same instance.
  /// </summary>
  public static MessageUpdateService Instance {
    get {
      if (_instance == null) {
        var go = new GameObject("MessageUpdateService");
        _instance = go.AddComponent<MessageUpdateService>();
        _instance.tag = "Manager";
      }
      return _instance;
    }
  }

  private float _lastMessageUpdateTime;

  private void Awake() {
    StartCoroutine(UpdateMessages(UPDATE_DURATION));
  }

  private IEnumerator UpdateMessages(float duration) {
    // The enabled flag is checked only at the start of each cycle, after both waits have finished.
    while (enabled) {
      TryRetrieveClanInvites(); 
      yield return new WaitForSeconds(DELAY_BETWEEN_CALLS);
      TryRetrieveUserMessages();
      yield return new WaitForSeconds(duration);
    }
  }

  private void MessagesUpdated(List<MessageEntity> messages) {
    if (OnMessagesUpdated != null) {
      OnMessagesUpdated();
    }
  }

  private void TryRetrieveClanInvites() {
  }

  public void TryRetrieveUserMessages() {
    if(LoginManager.IsLoggedIn && 
      BBLGameManager.Instance.GameState == ObmeLorEngine.Core.Enums.GameState.MainMenu && 
      Time.realtimeSinceStartup > _lastMessageUpdateTime + MINIMUM_MESSAGE_UPDATE_DELAY) {
      Logger.Debug("Retrieving User Messages. " + Time.realtimeSinceStartup);
      // Recording the time here starts the 60-second gate. With the default 240-second duration a
      // cycle lasts 270 seconds, so the gate mainly limits extra public calls to this method.
      _lastMessageUpdateTime = Time.realtimeSinceStartup;
    }
  }
}

/*
 * Chat view on a timeline grid that builds a pool of 50 message cells in Awake and, in
 * DisplayMessages, resizes the grid to the message count and fills the pool with the messages in
 * reverse order.
 */
using System.Collections.Generic;
using UnityEngine;

public class UIChatGrid : UITimelineGrid
{
    [SerializeField]
    private int _numMessagesOnOneScreen;
    [SerializeField]
    private GameObject _chatMessagePrefab;

    private RectTransform _gridRectTrans;

    private List<UIChatMessage> _chatMessagePool;


    private void Awake()
    {
        _chatMessagePool = new List<UIChatMessage>();
        _gridRectTrans = _grid.transform as RectTransform;
        InstantiateMessagePlates();
        HideAndDisableInteractionAndRaycasts(false);
    }


    private void InstantiateMessagePlates()
    {
        // One sprite is loaded per account icon and shared by all messages; Dictionary.Add throws
        // if two icons share a name.
        Dictionary<string, Sprite> spritePerSpriteName = new Dictionary<string, Sprite>();
        foreach (AccountIconProfile icon in ProfileManager.Instance.AccountIcons.Values)
        {
            spritePerSpriteName.Add(icon.IconName, icon.LoadSprite());
        }

        for (int i = 0; i < 50; i++)
        {
            GameObject go = Instantiate(_chatMessagePrefab);
            UIChatMessage chatMsg = go.GetComponent<UIChatMessage>();
            chatMsg.Init(spritePerSpriteName);
            _chatMessagePool.Add(chatMsg);
            AddCell(go.transform);
        }
    }


    public void DisplayMessages(ChatMessage[] messages)
    {
        // Height covers the bottom padding plus one cell and one spacing per message, e.g. 3
        // messages, cell 40, spacing 5 and padding 10 give 145. More than 50 messages throw when
        // the pool is indexed.
        float height = _grid.padding.bottom + (_grid.cellSize.y + _grid.spacing.y) * messages.Length;
        _gridRectTrans.SetSize(new Vector2(_gridRectTrans.GetWidth(), height));
        int poolIndex = messages.Length - 1;

        for (int i = 0; i < messages.Length; i++)
        {
            // Pool slot 0 gets the last message, slot 1 the one before it, and so on; slots past
            // messages.Length keep their earlier content.
            _chatMessagePool[i].Populate(messages[poolIndex]);
            poolIndex--;
        }
    }
}

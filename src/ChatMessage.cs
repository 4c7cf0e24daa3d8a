/*
 * Turns a chat message's five text fields into Photon bytes and back. Serialize joins them with a
 * tilde and passes the string to Photon's serializer. Deserialize reverses this by splitting the
 * string from its right end.
 */
using UnityEngine;

[System.Serializable]
public class ChatMessage
{
	public string		Message;
	public string 		Sender;
	public string 		PlayerIcon;
	public string 		Channel;
	public string 		PlayfabId;

	/// <summary>
	/// Only the Message field may contain this character. A tilde in any of the later four fields
	/// shifts every split made on receipt.
	/// </summary>
	private const string MY_DELIMITER = "~";

	public ChatMessage(string message, string sender = "", string playerIcon = "", string channel = "", string playfabId ="")
	{
		Message = message;
		Sender = sender;
		PlayerIcon = playerIcon;
		Channel = channel;
		PlayfabId = playfabId;
	}

	public static byte[] Serialize(object customObject)
	{
		// Throws InvalidCastException if the object is not a ChatMessage.
		ChatMessage chatMessage = (ChatMessage)customObject;

		// Add all of our data into a string.
		string chatString = chatMessage.Message + MY_DELIMITER
		                    + chatMessage.Sender + MY_DELIMITER
                            + chatMessage.PlayerIcon + MY_DELIMITER
		                    + chatMessage.Channel + MY_DELIMITER
		                    + chatMessage.PlayfabId;

		return ExitGames.Client.Photon.Protocol.Serialize(chatString);
	}

	public static object Deserialize(byte[] bytes)
	{
		// Convert the raw binary data we got back into some useful data.
		object obj = ExitGames.Client.Photon.Protocol.Deserialize(bytes);
		string str = obj as string;

		return StringToChatMessage(str);
	}

	// Converts a string back into a ChatMessage.
	private static ChatMessage StringToChatMessage(string str)
	{
		// Fields are peeled off from the last tilde backwards. For "hi~yo~Bob~ic~all~7", PlayfabId
		// becomes "7", Channel "all", PlayerIcon "ic", Sender "Bob", and Message keeps the rest,
		// "hi~yo".
		ChatMessage chatMessage = new ChatMessage(string.Empty, string.Empty, string.Empty, string.Empty, string.Empty);

		// Copy all of the data over.
		chatMessage.PlayfabId = str.Substring(str.LastIndexOf(MY_DELIMITER) + 1);
		str = str.Remove(str.LastIndexOf(MY_DELIMITER));
		
		chatMessage.Channel = str.Substring(str.LastIndexOf(MY_DELIMITER) + 1);
		str = str.Remove(str.LastIndexOf(MY_DELIMITER));
		
		chatMessage.PlayerIcon = str.Substring(str.LastIndexOf(MY_DELIMITER) + 1);
		str = str.Remove(str.LastIndexOf(MY_DELIMITER));
		
		chatMessage.Sender = str.Substring(str.LastIndexOf(MY_DELIMITER) + 1);
		str = str.Remove(str.LastIndexOf(MY_DELIMITER));
		
		chatMessage.Message = str;

		return chatMessage;
	}
}

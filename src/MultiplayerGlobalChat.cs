/*
 * Runs a global chat room through the networking layer. OpenChat clears the local history, shows
 * one of two keyboards and connects to the room, passing two callbacks. Those callbacks append
 * lines or store the player count only for the current room port, then notify whichever keyboards
 * are active. CloseChat cancels any active keyboard, disconnects from the same port and hands
 * control back to the session.
 */
using UnityEngine;
using System;

[System.Serializable]
public class MultiplayerGlobalChat : MonoBehaviour
{
	public MultiplayerSession session;
	public MultiplayerGlobalChatScreenKeyboard chatKeyboard;
	public MultiplayerGlobalChatScreenKeyboard chatInputKeyboard;
	
	/// <summary>
	/// Start sets this to the first configured chat room port, and sends, the disconnect and
	/// callback filtering all use it.
	/// </summary>
	protected int currentRoomPort = 0;
	protected System.Collections.Generic.List<String> chatLines = new System.Collections.Generic.List<String>();
	protected int playersOnChatCount;
	
	public virtual void Start()
	{
		currentRoomPort = HomeNet.NetConfig.chatRoomPorts[0];
	}

	public virtual void OpenChat()
	{
		chatLines.Clear();
		playersOnChatCount = 0;
		
		// Input-only mode swaps in the second keyboard. Later callbacks reach only keyboards that
		// are activeInHierarchy, so the one activated here is the one updated.
		MultiplayerGlobalChatScreenKeyboard chatKeyboardToUse = chatKeyboard;
		if (ChatScreenKeyboard.showInputOnlyKeyboard)
			chatKeyboardToUse = chatInputKeyboard;
			
		chatKeyboardToUse.gameObject.SetActive(true);
		session.CreateNetworking();
		HomeNet.Networking.Instance.ConnectToChatRoom(currentRoomPort, CloudSave_UserSession.logged_account_id, CloudSave_UserSession.logged_player_name, ChangedPlayersCallback, ChatCallback);
	}
	
	public virtual void CloseChat()
	{
		if (chatKeyboard.gameObject.activeInHierarchy)
			chatKeyboard.CancelKeyboard();
		if (chatInputKeyboard.gameObject.activeInHierarchy)
			chatInputKeyboard.CancelKeyboard();
		
		HomeNet.Networking.Instance.DisconnectFromChat(currentRoomPort);
		session.OnBackFromGlobalChat();
	}
	
	public virtual void SendChat(String chatText)
	{
		HomeNet.Networking.Instance.SendTextToChatRoom(currentRoomPort, chatText);
	}

	public virtual System.Collections.Generic.List<String> GetChatLines()
	{
		return chatLines;
	}
	
	public virtual int GetPlayersOnChatCount()
	{
		return playersOnChatCount;
	}

	public virtual void ChangedPlayersCallback(int port, int playersCnt)
	{
		if (port == currentRoomPort)
		{
			playersOnChatCount = playersCnt;
		
			if (chatKeyboard.gameObject.activeInHierarchy)
				chatKeyboard.UpdatePlayersCount();
			if (chatInputKeyboard.gameObject.activeInHierarchy)
				chatInputKeyboard.UpdatePlayersCount();
		}
	}

	public virtual void ChatCallback(int port, uint playerId, String playerName, String chatText)
	{
		if (port == currentRoomPort)
		{
			// Lines are stored as "name: text", for example "Pilot: hi". The list keeps growing
			// and is cleared only by OpenChat.
			chatLines.Add(playerName + ": " + chatText);

			if (chatKeyboard.gameObject.activeInHierarchy)
				chatKeyboard.OnReceivedMultiplayerChat();
			if (chatInputKeyboard.gameObject.activeInHierarchy)
				chatInputKeyboard.OnReceivedMultiplayerChat();
		}
	}
} // class MultiplayerGlobalChat

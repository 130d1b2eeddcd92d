/*
 * Forwards chat sending and chat-line lookup to the multiplayer game singleton. It sends nothing
 * and returns null while no game instance exists.
 */
using UnityEngine;
using System;

[System.Serializable]
public class MultiplayerGameChatScreenKeyboard : ChatScreenKeyboard
{
	public override void SendChat(string chatText)
	{
		if (MultiplayerGame.instance)
			MultiplayerGame.instance.SendChat(chatText);
	}

	public override System.Collections.Generic.List<String> GetChatLines()
	{
		if (!MultiplayerGame.instance)
			return null;
			
		return MultiplayerGame.instance.GetChatLines();
	}

} // class MultiplayerGameChatScreenKeyboard

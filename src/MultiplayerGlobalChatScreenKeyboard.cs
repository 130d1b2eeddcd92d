/*
 * A keyboard view bound to a global chat component: sends and line lookups go through it, and the
 * player-count label is refreshed on enable and whenever the chat reports a new count.
 */
using UnityEngine;
using System;

[System.Serializable]
public class MultiplayerGlobalChatScreenKeyboard : ChatScreenKeyboard
{
	public MultiplayerGlobalChat globalChat;
	public TextMesh playersCount;

	public override void OnEnable()
	{
		base.OnEnable();
		
		UpdatePlayersCount();
	}

	public override void SendChat(String chatText)
	{
		if (globalChat)
			globalChat.SendChat(chatText);
	}
	
	public override System.Collections.Generic.List<String> GetChatLines()
	{
		if (!globalChat)
			return null;
			
		return globalChat.GetChatLines();
	}
	
	public override void UpdatePlayersCount()
	{
		if (!globalChat)
			return;
			
		playersCount.text = Trl.GetFormat("tNetPlayersOnChatCountFormat", globalChat.GetPlayersOnChatCount().ToString());
	}

} // class MultiplayerGlobalChatScreenKeyboard

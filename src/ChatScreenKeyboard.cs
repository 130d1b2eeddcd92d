using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Chat keyboard screen: while open it hides hideShowWindows, shows the chat lines (newest at the
/// bottom) and sends the typed line. Subclasses say where lines come from and go to.
/// </summary>
[System.Serializable]
public class ChatScreenKeyboard : MonoBehaviour
{
	// The keyboard with only an input line, for machines with a keyboard; else the on-screen one.
	public static bool showInputOnlyKeyboard = Platform.keyboardAvailable;

	// Characters a wrapped chat line holds.
	public const int lineChars = 48;

	public GameObject[] hideShowWindows;
	public TextMesh[] chatLines;
	public MUI_InputText input;

	public virtual void OnEnable()
	{
		if (hideShowWindows != null)
			foreach (GameObject w in hideShowWindows)
				if (w)
					w.SetActive(false);
		if (input)
			input.text = string.Empty;
		OnReceivedMultiplayerChat();
	}

	public virtual void CancelKeyboard()
	{
		gameObject.SetActive(false);
		if (hideShowWindows != null)
			foreach (GameObject w in hideShowWindows)
				if (w)
					w.SetActive(true);
	}

	/// <summary>
	/// The send key: sends the typed line (when not blank), its bad words masked, and clears it.
	/// </summary>
	public virtual void OnSend()
	{
		if (!input)
			return;
		string t = input.text.Trim();
		if (t.Length > 0)
			SendChat(MultiplayerSession.FilterBadWordChat(t));
		input.text = string.Empty;
	}

	public virtual void OnReceivedMultiplayerChat()
	{
		if (chatLines == null || chatLines.Length == 0)
			return;
		List<string> wrapped = new List<string>();
		List<string> lines = GetChatLines();
		if (lines != null)
			PrepareWrappedChatLines(chatLines[0], chatLines.Length, lines, wrapped);
		int first = chatLines.Length - wrapped.Count;
		for (int i = 0; i < chatLines.Length; i++)
			if (chatLines[i])
				chatLines[i].text = i >= first ? wrapped[i - first] : string.Empty;
	}

	public virtual void SendChat(string chatText)
	{
	}

	public virtual List<string> GetChatLines()
	{
		return null;
	}

	public virtual void UpdatePlayersCount()
	{
	}

	/// <summary>
	/// Word-wraps chatLines to lineChars characters a line (longer words are cut) into
	/// wrappedLines, keeping only the last linesCount lines. An empty chat line stays one empty line.
	/// </summary>
	public static void PrepareWrappedChatLines(TextMesh textMesh, int linesCount, List<string> chatLines, List<string> wrappedLines)
	{
		wrappedLines.Clear();
		foreach (string chat in chatLines)
		{
			string line = string.Empty;
			foreach (string w in (chat ?? string.Empty).Split(' '))
			{
				string word = w;
				while (word.Length > lineChars)
				{
					if (line.Length > 0)
						wrappedLines.Add(line);
					wrappedLines.Add(word.Substring(0, lineChars));
					line = string.Empty;
					word = word.Substring(lineChars);
				}
				if (line.Length == 0)
					line = word;
				else if (line.Length + 1 + word.Length <= lineChars)
					line += " " + word;
				else
				{
					wrappedLines.Add(line);
					line = word;
				}
			}
			wrappedLines.Add(line);
		}
		if (wrappedLines.Count > linesCount)
			wrappedLines.RemoveRange(0, wrappedLines.Count - linesCount);
	}
}

/*
 * Activates itself, sets its message text and sends TextChanged to the text object with no
 * receiver required. Back returns control to the session.
 */
using UnityEngine;
using System;

[System.Serializable]
public class MultiplayerInfoScreen : MonoBehaviour
{
	public MultiplayerSession session;
	public TextMesh infoText;
	
	public virtual void Start()
	{
	}

	public virtual void Update()
	{
	}
	
	public virtual void Show(String text)
	{
		gameObject.SetActive(true);
		infoText.text = text;
		infoText.gameObject.SendMessage("TextChanged", SendMessageOptions.DontRequireReceiver);
	}
	
	public virtual void OnBack()
	{
		session.OnBackFromInfoScreen();
	}
} // class MultiplayerInfoScreen

/*
 * Freezes and restores game time through Time.timeScale, except during a multiplayer game;
 * destroying the component also unpauses.
 */
using UnityEngine;
using System;

[Serializable]
public class Pause : MonoBehaviour {

	public virtual void PauseOn()
	{
		if (!MultiplayerGame.instance)
		{
			Time.timeScale = 0;
		}
	}
	
	public virtual void PauseOff()
	{
		if (!MultiplayerGame.instance)
		{
			Time.timeScale = 1;
		}
	}
	
	public virtual void OnDestroy()
	{
		PauseOff();
	}
	
	public virtual void Main()
	{
	}
	
	public Pause()
	{
	}
}

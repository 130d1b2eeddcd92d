/*
 * Shows a button naming a nearby port while the player sails in open-world mode, and starts the
 * trip there when pressed. Start removes the object outside open-world mode. Update asks Map for
 * the nearest location every five seconds, and with a treasure map it falls back to the treasure
 * island when that is under 10 miles away. SetSail reads the static location and treasureIsland
 * flags that Update set, then fades out and loads the next scene.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Collections;
using System.Runtime;
using System.Xml.Serialization;
using UnityScript.Lang;
using Boo;
using Boo.Lang;
using Boo.Lang.Runtime;

[Serializable]
public class Window_OpenWorldLocations : MonoBehaviour
{
	public GameObject button;
	public TextMesh text;
	/// <summary>
	/// Time.time at which Update next rescans.
	/// </summary>
	private float time;
	private int area;
	[NonSerialized]
	public static Location location;
	private Location startLocation;
	[NonSerialized]
	public static bool treasureIsland;
	/// <summary>
	/// Blocks repeat presses while SetSail's fade is running.
	/// </summary>
	private bool busy;
	
	public virtual IEnumerator Start()
	{
		if (!Player.openWorld)
		{
			UnityEngine.Object.Destroy(gameObject);
			yield break;
		}
		button.SetActive(false);
		// Delays the first scan by five seconds.
		time = Time.time + 5;
		yield return null;
		yield return null;
		startLocation = Map.GetLocation(Player.area);
	}
	
	public virtual void Update()
	{
		if (time <= Time.time)
		{
			time = Time.time + 5;
			location = Map.FindNearestLocationToPlayerPosition(10);
			treasureIsland = false;
			if (!location)
			{
				if (Player.HaveTreasureMap())
				{
					float treasureIslandDistance = Map.GetPlayerDistanceInMilesToTreasureIsland(Player.currTreasureIslandId);
					if (treasureIslandDistance < 10)
					{
						button.SetActive(true);
						text.text = Trl.Get("tDockOnTreasureIsland");
						text.gameObject.SendMessage("Calculate");
						treasureIsland = true;
					}
					else
					{
						button.SetActive(false);
					}
				}
				else
				{
					button.SetActive(false);
				}
			}
			else
			{
				button.SetActive(true);
				if (location.hiddenTown)
				{
					text.text = RuntimeServices.op_Addition(RuntimeServices.op_Addition(Trl.Get("tHiddenPort"), " "), location.GetName());
				}
				else
				{
					text.text = location.GetName();
				}
				text.gameObject.SendMessage("Calculate");
				// Checking IsTownUncovered first means the message and the 1000 gold are given
				// only once per hidden town.
				if (location.hiddenTown && !Player.IsTownUncovered(location.area))
				{
					Player.UncoverTown(location.area);
					Mission_UI.MessageBox("tHiddenPortUncovered", false, null);
					Player.AddGold(1000);
				}
			}
		}
	}
	
	public virtual IEnumerator SetSail()
	{
		if (busy)
		{
			yield break;
		}
		// Pushes the next rescan back so Update doesn't show the button again during the fade.
		time = Time.time + 5;
		busy = true;
		button.SetActive(false);
		// WaitForSeconds uses scaled time, so a timeScale of 1 keeps the 0.99-second wait at real
		// speed.
		Time.timeScale = 1f;
		if (treasureIsland)
		{
		}
		else
		{
			Player.SetNextLocation(location);
			Player.attackTown = false;
			if (location.type == eLoc.town && location.premium)
			{
				Player.special.SetPremiumTowns();
			}
			Player.StartTrip();
		}
		MUI_Fade.Out(1);
		MUI_Fade.SetText(Trl.Get(RuntimeServices.op_Addition("tHint", MUI_Fade.hint)));
		yield return new WaitForSeconds(0.99f);
		busy = false;
		Vector3 worldOffset = CameraMovement.worldOffset;
		if (treasureIsland)
		{
			Map.RememberRandomTreasureIslandBeforeEnterIsland();
			CameraMovement.SetBackFromTreasureIslandWorldOffset(worldOffset);
			Application.LoadLevel("TreasureIsland");
		}
		else
		{
			Application.LoadLevel("sea");
		}
	}
	
	public virtual void Main()
	{
	}
}

/*
 * Runs the town-attack mission. Idle waits 50 frames and a second, finds the object named Fort,
 * and sets the wind along the line from the fort to the ship. It then checks every 1.35 seconds
 * for a visible UI, no enemy ships and a dead fort before MissionEnd grants victory.
 */
using UnityEngine;
using System.Collections;

public class Mission_AttackTown : MonoBehaviour
{
	public virtual void Awake()
	{
	}

	public virtual void Start()
	{
		Party.ResetFriends();
		StartCoroutine_Auto(Idle());
	}

	public virtual IEnumerator Idle()
	{
		Fort fort = default(Fort);

		int i = 0;
		while(i < 50)
		{
			yield return null;
			i+=1;
		}

		yield return new WaitForSeconds(1);

		GameObject fortGO = GameObject.Find("Fort");
		if(fortGO) fort = (Fort) fortGO.GetComponent(typeof(Fort));
		// Victory requires a fort, so without one the map is re-enabled and Idle stops.
		if(!fort)
		{

			Debug.LogError("Fort not found");
			Mission_UI.EnableMap();
			yield break;
		}

		Vector3 pos1 = ShipControl.GetShip().transform.position;
		Vector3 pos2 = fortGO.transform.position;

		Weather.SetWindDirection(pos1-pos2);

		while(true)
		{
			yield return new WaitForSeconds(1.35f);

			if(IngameUI.IsVisible() && !ShipsManager.IsEnemyShip(eParty.player) && fort && !fort.IsAlive())
			{
				StartCoroutine_Auto(MissionEnd());
				yield break;
			}
		}
	}

	private IEnumerator MissionEnd()
	{
		// MissionEnd waits five seconds, then waits until the UI is visible again. At task 27 it
		// also notifies TaskManager before the victory.
		yield return new WaitForSeconds(5);
		while (!IngameUI.IsVisible()) yield return null;
		if(Player.task == 27) TaskManager.AttackTown();

		Message.Hide();
		Player.Victory();
		Mission_UI.Victory();

		Mission_UI.EnableMap();
	}

	public virtual void Main()
	{
	}
}

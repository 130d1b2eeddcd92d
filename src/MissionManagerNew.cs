/*
 * Hands out missions automatically and on demand. Start waits 12 frames, then continues only when
 * the player is in a base or town, has no missions, and has a task of at least 14. It then picks
 * mission kinds from task, level, day and upgrades. Rummors turns each index into an eMission kind
 * and asks Player to generate it.
 */
using System;
using UnityEngine;
using System.Collections;

public class MissionManagerNew : MonoBehaviour
{
	public virtual IEnumerator Start()
	{
		int i = 0;
		while(i < 12)
		{
			yield return null;
			i+=1;
		}

		if(!Player.IsInBaseOrTown()) yield break ;
		if(Player.GetMissionsNum() > 0) yield break ;
		if(Player.task < 14) yield break ;

		if(Player.task <= 16) Rummors(0) ; 
		else
		{
			if(Player.GetLevel() > 3 && Player.day % 4 == 1) Rummors(6) ;
			if(Player.upgrade.Has(26) && Player.day % 3 == 0)  Rummors(4) ;
			if(Player.day % 3 == 1)  Rummors(0) ;
			if(Player.GetLevel() > 1 && Player.day % 3 == 2)  Rummors(5) ;
			if(Player.GetLevel() == 1)   Rummors(1) ;
			else if(Player.GetLevel() == 2)  Rummors(1 + (Player.area + Player.hour + Player.day) % 2) ;
			else  Rummors(1 + (Player.area + Player.hour + Player.day) % 3) ;
		}
	}

	public static Mission Rummors(int  b)
	{
		// Freelancers get kinds 5 and 6 swapped for a random 1 or 2.
		if(b == 5 || b == 6) if(Player.homeParty == eParty.freelancer) b = UnityEngine.Random.Range(1,3) ;

		if(b == 0) return  Player.GenerateMission(eMission.cargo);
		else if(b == 4) return  Player.GenerateMission(eMission.smuggler);
		else if(b == 5) return  Player.GenerateMission(eMission.helpMerchant);
		else if(b == 6) return  Player.GenerateMission(eMission.killPirates);
		else if(b == 7) return  Player.GenerateMission(eMission.taxShip);
		else return  Player.GenerateMission((eMission)( 1 + ((b -1))));
	}

	public static bool AddMission()
	{
		int a;

		if(Player.GetGold() < 10) return false;

		a = UnityEngine.Random.Range(0,5) ;

		// The else belongs to the inner if. A 4 becomes 7 one time in three and is otherwise
		// rerolled from 0 to 3.
		if(a == 4) if( UnityEngine.Random.Range(0,3) == 0 )  a = 7 ;
		else a = UnityEngine.Random.Range(0,4) ;
		// Kind 7 needs level 4 or higher; below that it falls back to 1.
		if(a == 7 && Player.GetLevel() <4) a = 1;     

		if(a == 5 || a == 6 ||a==7) 
		{
			if(Player.homeParty== eParty.freelancer) a = UnityEngine.Random.Range(1,3) ;
		} 

		Mission item;
		item = Rummors(a);

		if(item == null) return false;
		// The 10 gold is charged only after a mission was generated.
		Player.AddGold(-10);   

		return true;
	}

	public virtual void Main()
	{
	}
}

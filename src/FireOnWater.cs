/*
 * Once a second, damages the sail and hull of the nearest ship within range, crediting the party
 * set through InitParty; when no ship is in range, it waits 2.12 seconds before searching again.
 */
using UnityEngine;

[System.Serializable]
public class FireOnWater : MonoBehaviour {
	public float range = 20;
	public float sailDamage = 1;
	public float hullDamage = 0.5f;
	private float time;
	/// <summary>
	/// Stays eParty.num until InitParty assigns a party.
	/// </summary>
	private eParty party = eParty.num;
	
	public  void  Start (){
		time = Time.time + 1;
	}
	
	public virtual  void  InitParty ( eParty p  ){
		party = p;
	}
	
	public  void  Update (){
		if(time > Time.time)
			return;
		Ship ship = ShipsManager.FindNearestShip(transform.position, range);
		if(!ship){
			time = Time.time + 2.12f;
			return;
		}
		time = Time.time + 1;
		// Sets the shared hit position before applying damage.
		CannonBall.hitPos = transform.position;
		ship.HitSail(sailDamage, party);
		ship.HitHull(hullDamage, party);
	}
	
}

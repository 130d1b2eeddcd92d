/*
 * Hides this object's renderer and collider at start, then once a second shows both only while the
 * player is in town and Player.upgrade.Has(18) holds.
 */
using UnityEngine;

[System.Serializable]
public class DicePokerButton : MonoBehaviour {
	private BoxCollider box;
	private float nextCheckTime;
	
	public  void  Start (){
		box = (BoxCollider)GetComponent(typeof(BoxCollider));
		renderer.enabled = false;
		box.enabled = false;
		nextCheckTime = Time.time + 1;	
	}
	
	public  void  Update (){
		if(nextCheckTime < Time.time){
			nextCheckTime = Time.time + 1;
			bool show = Player.IsInTown() && Player.upgrade.Has(18);
			renderer.enabled = show;
			box.enabled = show;
		}
	}
	
}

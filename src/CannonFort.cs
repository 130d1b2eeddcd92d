/*
 * A fort cannon that, after a random 11 to 17 second delay, keeps picking a ship in front of it
 * and fires a ball aimed ahead of that ship. Start runs the Idle coroutine, which holds the target
 * and the firing loop; Hit spawns an explosion and destroys the fort. Ball and explosion prefabs
 * are loaded from Resources on first use and kept in static fields shared by all forts.
 */
using UnityEngine;
using System;
using System.Collections;

[Serializable]
public class CannonFort : MonoBehaviour {
	
	public Transform pos;	
		
	public GameObject shootDistant;
	[NonSerialized] public static GameObject ammoPrefab;
		
	[NonSerialized] static GameObject cannonExpl;
	
	Ship target;
	
	public virtual void  Awake (){
	    pos.gameObject.SetActive(false);	 	
	}
	
	public virtual void  Start (){
		StartCoroutine(Idle());
	}
	
	public virtual void  Fire ( Quaternion rot  ){
	}
	
	public virtual void  DestroyNow (){
		UnityEngine.Object.Destroy( gameObject );
	}

	public virtual void  Hit (){
        renderer.enabled = true;
			
        if (!cannonExpl) cannonExpl = (GameObject)Resources.Load("ExplCannon");
        // The explosion appears one unit above the fort and is removed after 5 seconds.
        Destroy( Instantiate(cannonExpl, this.transform.position + Vector3.up, transform.rotation), 5 );
		UnityEngine.Object.Destroy( gameObject );
	}
	
	public virtual IEnumerator Idle (){
	  yield return new WaitForSeconds(UnityEngine.Random.Range(11f, 17f));
	  
	  int maxDist = 400;
	  if (Player.area < 99) maxDist = 600;
	  
	  while(true){
	  	// The target is dropped once it leaves a cone of about 26 degrees around the forward axis,
	  	// where the dot product falls below 0.9.
	  	if (target) if (Vector3.Dot((target.transform.position - transform.position).normalized, transform.forward) < 0.9f) target = null;
	  	if (!target) 
	  	  if (Player.area < 99) target = ShipsManager.FindBaseFortTarget(transform.position, transform.forward);
	  	  else target = ShipsManager.FindFortTarget(transform.position, transform.forward);
	  	if (target) {
	  		CannonBall_Fort.fireParty = eParty.num;
            if (!ammoPrefab) ammoPrefab = (GameObject)Resources.Load("Ball_Fort");
            Vector3 addPos;
            // The integer Random.Range excludes its maximum, so the lead is 0 to 19 times the
            // speed: a speed of 2 and a roll of 5 aim 10 units ahead.
            if (Player.area < 99)
	  	 	 addPos = target.transform.forward  * UnityEngine.Random.Range(0, 20) * target.GetSpeed(); 
	        else 
	         addPos = target.transform.forward * UnityEngine.Random.Range(0, 20) * target.GetSpeed() + target.transform.right * UnityEngine.Random.Range(-10, 10);
	  	 	Quaternion rot = Quaternion.LookRotation(target.transform.position - transform.position + addPos); 
			
			Instantiate(ammoPrefab, pos.position, rot);
			Destroy ( Instantiate(shootDistant, pos.position, rot), 11 );
			if (Player.area < 99) 
			 yield return new WaitForSeconds(UnityEngine.Random.Range(7f, 12f));
			else
			 yield return new WaitForSeconds(UnityEngine.Random.Range(15f, 25f)); 
			 
			// After the wait, a target beyond maxDist (600 when area is under 99, else 400) is
			// cleared so the next pass searches again.
			if (target && Vector3.Distance(target.transform.position, transform.position) > maxDist) target = null;
		}		
		else yield return new WaitForSeconds(UnityEngine.Random.Range(2.9f, 3.5f)); 						
		
       }  			 	
	}
	
	public virtual void  Main (){
	}
}

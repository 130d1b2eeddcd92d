/*
 * A wreck that checks the player's ship distance every five seconds. Within 500 units it shows a
 * ground-level marker circle and a prompt. Within 120 units at under 40 knots it loots once: it
 * stops the ship, adds one crew up to capacity and 22 to 76 gold, and reports any ship plans or
 * treasure map found.
 */
using UnityEngine;

[System.Serializable]
public class Wreck : MonoBehaviour {
	private bool	looted;
	private float	time;
	public GameObject	circle;
	private Ship	ship;

	public virtual void Start()	{
		time = Time.time+5;
		// The circle is detached so it can be placed at y 0 without a parent rotation; OnDestroy
		// therefore destroys it separately.
		circle.transform.parent = null;
		circle.SetActive(false);
	}
	
	public virtual void Update() {
		if( !looted && Time.time > time ) {
			time = Time.time+5;
			ship = ShipControl.GetShip();
			// If there is no ship, the check waits for the next five-second interval.
			if( !ship )	return;
			float dist = (ship.transform.position-transform.position).magnitude;
			circle.SetActive( dist < 500 );
			if( dist < 500 ) {
				Message.Show(Trl.Get("tStopToLootWreck"), 5 );
				// The marker is moved to the wreck, flattened to y 0 and reset to an unrotated
				// orientation.
				circle.transform.position = transform.position;
				Vector3 pos = circle.transform.position;
				pos.y = 0;
				circle.transform.position = pos;
				circle.transform.eulerAngles = new Vector3(0,0,0);
			}
			if( dist < 120 && ship.GetSpeedKN() < 40 )
				Loot();
		}
	}

	public virtual void Loot() {
		ship.Stop();
		looted = true;
		circle.SetActive(false);

		ship.manifest.crew = Mathf.Min(ship.manifest.crew+1,ShipData.GetCrew( ship.manifest ));
		// The integer Random.Range excludes its upper bound, so gold ranges from 22 to 76.
		int gold = Random.Range( 22, 77 );
		Player.AddGold( gold );

		string msg = Trl.GetFormat("tWreckLooted", ""+gold );
		string foundPlans = Player.FoundShipPlans();
		if( !string.IsNullOrEmpty( foundPlans ) )
			msg += ",\n"+foundPlans;
		if( Player.FoundNextTreasureMap_FromWreck() ) {
			msg += ",\n";
			msg += Player.GetNextTreasureMapFoundText();
		}
		msg += ".";
		Mission_UI.MessageBox( msg, false, null );
	}

	public virtual void OnDestroy() {
		if( circle )
			Destroy( circle );
	}
}

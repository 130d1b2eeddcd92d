/*
 * Draws a radar that refreshes its ship icons one second after Start and then every 5.3 seconds.
 * It keeps one icon per ShipsManager ship, with icons and ships sharing indices. Each frame it
 * rotates the heading, wind and dead-angle markers and turns the whole radar by the camera yaw.
 * Each other ship's icon sits on a ring of radius 0.4 in that ship's direction, so distance is not
 * shown.
 */
using UnityEngine;

[System.Serializable] public class Radar : MonoBehaviour
{
	public GameObject[] prefab;
	public Ship[] ships;
	public Transform ship;
	public Transform wind;
	public Transform[] deadAngle;
	public Transform[] icons;
	public float time;


	public void Start()
	{
		foreach(GameObject p in prefab)
			p.SetActive(false);

		time = Time.time + 1;
	}


	public void StartShips()
	{
		// Previous icons are destroyed before the ship list is fetched again.
		if(icons != null)
		foreach(Transform t in icons)
			if(t) GameObject.Destroy(t.gameObject);

		icons = null;

		ships = ShipsManager.GetShips();

		if(ships != null && ships.Length > 0)
		{
			icons = new Transform[ships.Length];

			for(int i=0; i<icons.Length; i++)
			{
				if(ships[i] == null)
					continue;

				// Prefab index: 0 for the player party, 1 for whiteFlag or smugglers, 3 for
				// cargo-mode ships and 2 otherwise, so prefab needs at least four entries.
				int n = 2;

				if(ships[i].party == eParty.player) n = 0;
				else if(ships[i].party == eParty.whiteFlag || ships[i].party == eParty.smugglers) n = 1;
				else if(ships[i].mode == eShipMode.cargo) n = 3;

				GameObject go = (GameObject)GameObject.Instantiate(prefab[n], transform.position, Quaternion.identity);
				go.SetActive(true);
				go.transform.parent = transform;
				go.transform.localPosition = new Vector3(go.transform.localPosition.x, go.transform.localPosition.y, -1);

				icons[i] = go.transform;
			}
		}
	}
	
	public void Update()
	{
		if(time < Time.time)
		{
			time = Time.time + 5.3f;

			StartShips();
		}

		if(icons != null)
		{
			Ship player = ShipControl.GetShip();
			if(player == null)
				return;

			Vector3 pos = player.transform.position;
			
			// Heading marker angle is minus the ship's yaw minus 90, e.g. yaw 30 gives -120.
			float a = -(player.transform.eulerAngles.y) - 90;

			Vector3 l = ship.localEulerAngles;

			l.z = a;

			ship.localEulerAngles = l;

			l = wind.localEulerAngles;

			l.z = -Weather.windAngle - 90;

			wind.localEulerAngles = l;

			l = deadAngle[0].localEulerAngles;

			l.z = -player.deadAngle;

			deadAngle[0].localEulerAngles = l;

			l = deadAngle[1].localEulerAngles;

			l.z = player.deadAngle;

			deadAngle[1].localEulerAngles = l;
			
			l = transform.localEulerAngles;

			l.z = CameraMovement.t.eulerAngles.y;

			transform.localEulerAngles = l;
			
			pos = player.transform.position;
			
			for(int i=0; i<icons.Length; i++)
			{
				Transform t = icons[i];
				
				if(t == null)
					continue;
				
				// When a ship is destroyed its icon is destroyed as well; the stale reference then
				// compares as null and is skipped on later frames.
				if(ships[i] == null)
				{
					if(icons[i]) GameObject.Destroy(icons[i].gameObject);
					continue;
				}

				if(ships[i] == player)
				{
					t.gameObject.SetActive(true);
					// The player's own icon is moved to x=100 rather than hidden.
					icons[i].localPosition = new Vector3(100, 0, icons[i].localPosition.z);
					continue;
				}

				t.gameObject.SetActive(true);

				Vector3 dir = ships[i].transform.position - pos;
				// Only the direction is kept: world x and z become the icon's local x and y.
				dir = dir.normalized * 0.4f;

				icons[i].localPosition = new Vector3(dir.x, dir.z, icons[i].localPosition.z);
			}
		}
	}
}

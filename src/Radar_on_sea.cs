/*
 * Draws a world-space ring of pointers around the player's ship, refreshed one second after Start
 * and then every 5.3 seconds. Each pointer is chosen by the ship's radarColor or its party colour.
 * Each frame the root follows the player and every icon is placed 0.65 of the player's length
 * toward its ship, laid flat. A fort pointer, prefab 4, is created once when a live object named
 * Fort exists and is kept 20 units toward it until the fort dies. In a base or town, the next
 * refresh destroys this object instead of rebuilding.
 */
using UnityEngine;

[System.Serializable] public class Radar_on_sea : MonoBehaviour
{
	public GameObject[] prefab;
	public Ship[] ships;
	public Transform[] icons;
	public Transform iconFort;
	public Fort fort;
	public float time;

	public void Start()
	{
		foreach(GameObject p in prefab)
			p.SetActive(false);

		time = Time.time + 1;
	}

	public void StartShips()
	{
		if(icons != null)
		foreach(Transform t in icons)
			if(t) Destroy(t.gameObject);

		icons = null;

		ships = ShipsManager.GetShips();

		if(ships != null && ships.Length > 0)
		{
			icons = new Transform[ships.Length];

			for(int i=0; i<icons.Length; i++)
			{
				if(ships[i] == null)
					continue;

				int n;
				// A non-negative radarColor overrides the party's radar colour as the prefab
				// index.
				if(ships[i].radarColor >= 0) n = ships[i].radarColor;
				else n = (int)Party.GetRadarColor(ships[i].party);
				
				GameObject go = (GameObject)GameObject.Instantiate(prefab[n], transform.position, Quaternion.identity);
				go.SetActive(true);
				go.transform.parent = transform;

				icons[i] = go.transform;
			}
		}

		// The fort icon survives refreshes and is looked up only while none exists.
		if(!iconFort)
		{
			GameObject fortgo = GameObject.Find("Fort");
			if(fortgo) fort = (Fort)fortgo.GetComponent(typeof(Fort));

			if(fort && fort.IsAlive())
			{
				GameObject go = (GameObject)GameObject.Instantiate(prefab[4], transform.position, Quaternion.identity);
				go.SetActive(true);
				go.transform.parent = transform;

				iconFort = go.transform;
			}
		}
	}
	
	public void Update()
	{
		if(time < Time.time)
		{
			time = Time.time + 5.3f;
			
			if(Player.IsInBaseOrTown())
				GameObject.Destroy(gameObject);
			else
				StartShips();
		}


		if(icons != null)
		{
			Ship player = ShipControl.GetShip();
			if(player == null)
				return;

			// Ring radius scales with the player ship, e.g. sizeV.z of 40 gives 26.
			float lengths = player.sizeV.z * 0.65f;

			Vector3 pos = player.transform.position;

			transform.localPosition = pos;

			for(int i=0; i<icons.Length; i++)
			{
				Transform t = icons[i];
				if(t == null)
					continue;
				

				if(ships[i] == null)
				{
					if(icons[i]) Destroy(icons[i].gameObject);
					continue;
				}


				if(ships[i] == player)
				{
					// The player's own ship gets no pointer.
					t.gameObject.SetActive(false);
					continue;
				}

				t.gameObject.SetActive(true);
				
				t.position = pos;
			
				// The icon starts at the player, turns toward the target, moves forward by the
				// radius, then has its local x rotation forced to 90.
				t.LookAt(ships[i].transform.position);
			
				t.position = t.position + t.forward * lengths;
				
				Vector3 r = t.localEulerAngles;
				r.x = 90;
				t.localEulerAngles = r;
			}
		}

		if(iconFort)
		{
			Ship player = ShipControl.GetShip();
			if(player == null)
				return;
			
			Vector3 pos = player.transform.position;
			
			transform.localPosition = pos;

			// Once the fort is dead its icon is destroyed and cleared, so a later refresh may
			// create a new one if a live Fort is found.
			if(!fort.IsAlive())
			{
				Destroy(iconFort.gameObject);
				iconFort = null;
				return;
			}
			
			Transform t = iconFort;
			t.gameObject.SetActive(true);
			
			t.position = pos;
			
			t.LookAt(fort.transform.position);

			t.position = t.position + t.forward * 20;
			
			Vector3 r = t.localEulerAngles;
			r.x = 90;
			t.localEulerAngles = r;
		}
	}
}

/*
 * Lifeboat on a ship. Every five seconds it checks whether the ship is sinking or has lost its
 * hull with crew still aboard. If so, it removes 2–4 crew, spawns a floating boat beside the ship
 * and destroys itself.
 */
using UnityEngine;

[System.Serializable]
public class Boat : MonoBehaviour
{
	private Ship ship;
	private float time;

	public virtual void Start()
	{
		var t = transform;
		// Walks up the parents until one holds a Ship component.
		while (t && !ship)
		{
			t = t.parent;
			if (t)
				ship = (Ship)t.GetComponent(typeof(Ship));
		}
		if (!ship)
			Debug.LogError("Boat not parented to ship");
		time = Time.time + 5;
	}

	public virtual void Update()
	{
		if (!ship)
			return;

		if (time < Time.time)
		{
			time = Time.time + 5;
			if (ship.manifest.hull < 1 || (ship.manifest.hullLeft < 1 && ship.manifest.crew > 3))
			{
				// The integer Random.Range excludes its max, so 2–4 crew leave and pick the
				// matching FloatingBoat prefab.
				var crewLost = Random.Range(2, 5);
				ship.manifest.crew -= crewLost;

				var boatPrefab = Resources.Load("FloatingBoat" + crewLost);
				var pos = ship.transform.position + ship.transform.right * 10;
				// Spawns at water level, 10 units off the ship's right side.
				pos.y = 0;

				if (boatPrefab)
					Instantiate(boatPrefab, pos, Quaternion.identity);

				Destroy(this.gameObject);
			}
		}
	}
}

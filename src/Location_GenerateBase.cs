/*
 * Sets up a base area by seeding the island generator from the player's area. It then places the
 * enemy and player-attack start points at random clear spots, found by sphere-casting down onto
 * the island.
 */
using System;
using UnityEngine;

[Serializable]
public class Location_GenerateBase : MonoBehaviour
{
	public GameObject island;
	public Transform startPlayer;
	public Transform startEnemy;
	public Transform startPlayerAttack;
	public Texture[] hmap;
	public static GameObject floatingCrate;

	public virtual void Awake()
	{
		this.island.SendMessage("SetSeed", Player.area);
		this.island.SendMessage("SetHMap", this.hmap[Player.area % this.hmap.Length]);
		this.island.SendMessage("InitRandom");
		// Reseeded from elapsed time after the island setup, so the start points below do not
		// follow the area seed.
		UnityEngine.Random.seed = (int)Time.time;
		this.startEnemy.position = this.GetFreeRandomPointAround(this.startPlayer.position, 400f, 100f);
		this.startPlayerAttack.position = this.GetFreeRandomPointAround(this.startEnemy.position, 200f, 100f);
	}

	public virtual Vector3 GetRandomPointAround(Vector3 pos, float radius)
	{
		// x and z each flip at random, so points fall all around pos.
		Vector3 offset = new Vector3(UnityEngine.Random.Range(1f, 100f), 0f, UnityEngine.Random.Range(1f, 100f)).normalized * radius;
		if (UnityEngine.Random.Range(0, 2) > 0)
		{
			offset.x *= -1f;
		}
		if (UnityEngine.Random.Range(0, 2) > 0)
		{
			offset.z *= -1f;
		}
		return pos + offset;
	}

	public virtual Vector3 GetFreeRandomPointAround(Vector3 pos, float startRadius, float sphereRadius)
	{
		Vector3 vector = pos;
		// From a start radius of 400, it tries 400, 450 and so on up to 1150, casting down from y
		// 300 for 355 units; the first spot with no hit is returned at y 0, otherwise pos.
		for (float radius = startRadius; radius < 1200f; radius += 50f)
		{
			RaycastHit raycastHit = default(RaycastHit);
			Vector3 random = this.GetRandomPointAround(pos, radius);
			random.y = 300f;
			if (!Physics.SphereCast(random, sphereRadius, -Vector3.up, out raycastHit, 355f))
			{
				random.y = 0f;
				return random;
			}
		}
		return vector;
	}

	public virtual Vector3 GetCrateRandomPointAround(Vector3 pos)
	{
		Vector3 vector = pos;
		// The counter only caps tries at 34. Each try picks a point 1000 out and casts toward pos
		// at y 0, returning the first hit flattened to y 0, or pos if nothing is hit.
		for (float attempt = 200f; attempt < 1200f; attempt += 30f)
		{
			RaycastHit raycastHit = default(RaycastHit);
			Vector3 random = this.GetRandomPointAround(pos, 1000f);
			Vector3 fwd = pos - random;
			random.y = 0f;
			if (Physics.SphereCast(random, 3.5f, fwd.normalized, out raycastHit, 1000f))
			{
				vector = raycastHit.point;
				vector.y = 0f;
				return vector;
			}
		}
		return vector;
	}
}

/*
 * Lays out an island encounter on Awake. It seeds the island generator from Player.area, reseeds
 * Unity's random generator, then places floating crates, the cargo start, the player start and the
 * enemy start. Crate and cargo points come from sphere casts fired inward toward the origin from a
 * circle of radius 3000, landing at the first hit. Ship starts come from an outward search for
 * open water.
 */
using System;
using UnityEngine;
using Random = UnityEngine.Random;

[Serializable]
public class Location_GenerateIsland : MonoBehaviour {
	public GameObject island;
	public Transform startPlayer;
	public Transform startEnemy;
	public Transform startCargo;

	[NonSerialized]
	public static GameObject floatingCrate;

	public virtual void Awake(){
		island.SendMessage("SetSeed", Player.area );
		island.SendMessage("InitRandom");
		// The reseed happens only after the island calls, using Time.time truncated to whole
		// seconds.
		Random.seed = ((int)(Time.time));
		if(!floatingCrate) floatingCrate = (GameObject)Resources.Load("FloatingCrate");
		int i = 0;
		while(i < 5) {
			// The first two crates are always tried and the other three each on a coin flip, so
			// two to five are attempted. A zero vector means the cast missed, and that crate is
			// skipped.
			if( (i < 2) || (Random.Range(0,2) > 0) ){
				Vector3 p = GetCrateRandomPointAround( Vector3.zero, 3.5f );
				if( p != Vector3.zero ){
					GameObject obj = (GameObject)Instantiate(floatingCrate, p, Quaternion.identity);
				}
			}
			i++;
		}

		startCargo.position = GetCrateRandomPointAround( Vector3.zero, 20.0f );
		startPlayer.position = GetFreeRandomPointAround( startCargo.position, 200, 100 );
		startEnemy.position = GetFreeRandomPointAround( startPlayer.position, 300, 300 );

		// This loop has no cap; the whole layout is rerolled until the player and enemy starts are
		// within 500 units of each other.
		while((startPlayer.position-startEnemy.position).magnitude > 500){
			startCargo.position = GetCrateRandomPointAround( Vector3.zero, 20.0f );
			startPlayer.position = GetFreeRandomPointAround( startCargo.position, 200, 100 );
			startEnemy.position = GetFreeRandomPointAround( startPlayer.position, 300, 300 );
		}
	}

	public virtual Vector3 GetRandomPointAround( Vector3 pos, float radius){
		// Both components start between 1 and 100, so before the sign flips the direction lies in
		// one quadrant; the flips spread it over all four.
		Vector3 ret = new Vector3(Random.Range(1.0f, 100.0f), 0f, Random.Range(1.0f, 100.0f)).normalized*radius;
		if( Random.Range(0,2) > 0 ) ret.x *= -1;
		if( Random.Range(0,2) > 0 ) ret.z *= -1;
		return pos+ret;
	}

	//for player or enemy start position
	public virtual Vector3 GetFreeRandomPointAround( Vector3 pos, float searchRadius, float sphereRadius){
		Vector3 ret = pos;
		Vector3 dirX = GetRandomPointAround( Vector3.zero, 1.0f );
		Vector3 dirZ = new Vector3(dirX.z, 0.0f, -dirX.x);
		float r = searchRadius;
		Vector3 p;
		RaycastHit hit;
		// At each radius, from searchRadius up to 3000 in steps of 50, four perpendicular
		// directions are tried. A point is free when a sphere dropped from height 300 hits nothing
		// within 355 units. If no point is free, pos is returned unchanged.
		while( r < 3000.0f ){
			p = pos + r*dirX;
			hit = new RaycastHit();
			p.y = 300;
			if( !Physics.SphereCast( p, sphereRadius, -Vector3.up, out hit, 300 + 55) ){
				p.y = 0;
				return p;
			}
			p = pos - r*dirX;
			hit = new RaycastHit();
			p.y = 300;
			if( !Physics.SphereCast( p, sphereRadius, -Vector3.up, out hit, 300 + 55) ){
				p.y = 0;
				return p;
			}
			p = pos + r*dirZ;
			hit = new RaycastHit();
			p.y = 300;
			if( !Physics.SphereCast( p, sphereRadius, -Vector3.up, out hit, 300 + 55) ){
				p.y = 0;
				return p;
			}
			p = pos - r*dirZ;
			hit = new RaycastHit();
			p.y = 300;
			if( !Physics.SphereCast( p, sphereRadius, -Vector3.up, out hit, 300 + 55) ){
				p.y = 0;
				return p;
			}
			r += 50.0f;
		}
		Debug.LogError("Trafiony w wyspe");
		return ret;
	}

	public virtual Vector3 GetCrateRandomPointAround( Vector3 pos, float sphereR ){
		Vector3 ret = pos;
		RaycastHit hit = new RaycastHit();
		Vector3 p = GetRandomPointAround( pos, 3000.0f );
		Vector3 dir = pos - p;
		p.y = 0;
		// Without a hit, ret stays as pos, which is Vector3.zero when called from Awake, the value
		// Awake treats as no crate.
		if( Physics.SphereCast( p, sphereR, dir.normalized, out hit, 3000.0f) ){
			ret = hit.point;
			ret.y = 0.0f;
			return ret;
		}
		return ret;
	}
}

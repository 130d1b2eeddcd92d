/*
 * Lays out a town-island encounter on Awake. It seeds the island from Player.area, picks its
 * height map, and initialises the fort if one is assigned. It then places the enemy start near the
 * fort and the player's attack start further out. Each point comes from stepping outward along one
 * random direction until a dropped sphere hits nothing.
 */
using System;
using UnityEngine;
using UnityScript.Lang;
using Random = UnityEngine.Random;

[Serializable]
public class Location_GenerateTownIsland : MonoBehaviour {
	public GameObject island;
	public Texture[] hmap;
	public Transform startEnemy;
	public Transform startPlayerAttack;
	public Transform startPlayer;
	public FortGenerator fort;

	[NonSerialized]
	public static GameObject floatingCrate;

	public virtual void Awake(){
		island.SendMessage("SetSeed", Player.area );
		// The map is chosen by area modulo the array length; for example, area 7 with 3 maps uses
		// hmap[1]. An empty array throws on the modulo.
		island.SendMessage("SetHMap", hmap[Player.area % hmap.Length]);
		island.SendMessage("InitRandom");

		Vector3 pp;

		if((bool)fort){
			fort.Init();
			pp = fort.transform.position;
		}else pp = Vector3.zero;//Warning!!! it could garantee that we dont start directly in fort if no fort generator

		Random.seed = ((int)(Time.time));

		startEnemy.position = GetFreeRandomPointAround( pp, 100, 250 );
		startPlayerAttack.position = GetFreeRandomPointAround( startEnemy.position, 250, 150 );
		// After placement, the attack start is lowered 40 units below the y the search returned.
		float tmpfloat = startPlayerAttack.position.y-40;
		Vector3 tmp = startPlayerAttack.position;
		tmp.y = tmpfloat;
		startPlayerAttack.position = tmp;
	}

	//for player or enemy start position
	public virtual Vector3 GetFreeRandomPointAround( Vector3 pos, float searchRadius, float sphereRadius){
		Vector3 ret = pos;
		// The direction always leans toward +z, with an x between -2 and 2 before normalizing.
		Vector3 dir = new Vector3(Random.Range(-2.0f,2.0f), 0, 1).normalized;
		float r;
		RaycastHit hit;
		Vector3 p;
		// The search steps outward by 20 per try and falls back to pos if nothing is free before
		// 3000.
		for( r = searchRadius; r < 3000.0f; r += 20.0f ){
			hit = new RaycastHit();
			p = pos + r*dir;
			p.y = 300;
			if( !Physics.SphereCast( p, sphereRadius, -Vector3.up, out hit, 300 + 55) ){
				p.y = 0;
				return p;
			}

		}
		Debug.LogError("Trafiony w wyspe");
		return ret;
	}
}

/*
 * A world-map marker for a town or base in multiplayer. Mission markers destroy themselves on
 * Awake. On enable, markers load a shared static table of 17 icon materials once, switch on their
 * renderer and box collider, choose a material by type and faction, and scale themselves. Server
 * ownership lookup and description preparation are empty in this class, so Click has no further
 * effect here.
 */
using System;
using UnityEngine;

//fake simpel version - Location.cs

[Serializable]
public class Location_MULTI : MonoBehaviour {
	[NonSerialized]
	public static GameObject buttonStart;
	[NonSerialized]
	public static GameObject buttonNoAttackTown;
	[NonSerialized]
	public static GameObject buttonMulti;
	public string lName = "Town";
	private string description = string.Empty;

	public eLoc type;
	public eParty party;

	public int area;

	[NonSerialized]
	public static Material[] icon;

	public virtual void Awake(){
		if( type == eLoc.mission ) Destroy( this.gameObject ); //no system for this in multiplayer
		else GetOwnerFromServer();
	}

	public virtual void GetOwnerFromServer(){

	}

	public virtual void OnEnable(){
		// The icon table is static, so the first marker enabled loads it and every later marker
		// reuses it.
		if ( icon == null )
			InitIconMaterial();
		Show();

		float scale = 0.25f;
		if( type == eLoc.mission ) scale = 0.30f;
		this.transform.localScale = new Vector3( scale, scale, scale );
	}

	public virtual void InitIconMaterial(){
		// Indices 0 to 7 hold mission icons, 8 the base, 9 and 10 other markers, and 11 to 16 town
		// icons by faction.
		icon = new Material[17];
		icon[0] = Resources.Load("Area/UI_mapicon_mission_cargo") as Material;
		icon[1] = Resources.Load("Area/UI_mapicon_mission") as Material;
		icon[2] = Resources.Load("Area/UI_mapicon_mission_fight") as Material;
		icon[3] = Resources.Load("Area/UI_mapicon_mission_convoy") as Material;
		icon[4] = Resources.Load("Area/UI_mapicon_mission_smuggler") as Material;
		icon[5] = Resources.Load("Area/UI_mapicon_mission_help") as Material;
		icon[6] = Resources.Load("Area/UI_mapicon_mission_pirates") as Material;
		icon[7] = Resources.Load("Area/UI_mapicon_mission_taxship") as Material;
		icon[8] = Resources.Load("Area/UI_mapicon_base") as Material;
		icon[9] = Resources.Load("Area/UI_mapicon_wic") as Material;
		icon[10] = Resources.Load("Area/UI_mapicon_base_attack") as Material;
		icon[11] = Resources.Load("Area/UI_mapicon_town_player") as Material;
		icon[11+1] = Resources.Load("Area/UI_mapicon_town_british") as Material;
		icon[11+2] = Resources.Load("Area/UI_mapicon_town_spanish") as Material;
		icon[11+3] = Resources.Load("Area/UI_mapicon_town_french") as Material;
		icon[11+4] = Resources.Load("Area/UI_mapicon_town_danish") as Material;
		icon[11+5] = Resources.Load("Area/UI_mapicon_town_dutch") as Material;
	}

	public virtual void Hide(){
		// Turns off both the renderer and the box collider; Show turns both back on.
		renderer.enabled = false;
		( (BoxCollider)(GetComponent(typeof(BoxCollider))) ).enabled = false;
	}

	//its for worldmap only
	public virtual void Show(){
		renderer.enabled = true;
		( (BoxCollider)(GetComponent(typeof(BoxCollider))) ).enabled = true;

		// Towns use index 11 plus the party's numeric value, so a party value of 2 picks icon[13],
		// and values above 5 run past the table. Types other than town and base keep their current
		// material.
		if( type == eLoc.town ) {
			int matl = 11;
			matl += (int)party;
			renderer.material = icon[matl];
		}else if( type == eLoc.@base ) renderer.material = icon[8];
	}

	public virtual string GetName(){
		return lName;
	}

	public virtual void PrepareDescription(){

	}

	public virtual void Click(){
		PrepareDescription();
	}
}

/*
 * Simulates one ship: sail and wind motion, damage, surrender and sinking, cannon batteries,
 * mortar, paint and the comma-separated strings that carry its state between multiplayer peers. A
 * Manifest holds the persistent numbers (hull sides, sail sectors, crew, hold, upgrades) and most
 * methods read or write it directly. Awake sizes and mirrors the hull, AddManifest sets nominal
 * speed, and Start registers with ShipsManager, builds the batteries and reads ShipData two frames
 * later. Update then turns sailState, stern and wind into velocity each frame. Hits flow through
 * Hit into HitSail, HitCrew(Direct) and HitHull, which mark netSetHP so GetPacketEvents sends the
 * new values. Static fields (materials, prefabs, soundTime, immune) are shared by every ship.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[System.Serializable]

public class Ship : MonoBehaviour
{
	
	/// <summary>
	/// Limit on the forward speed read back in Update; zero or a negative value turns the clamp
	/// off.
	/// </summary>
	public float clampSpeed = 40.0f;
	
	/// <summary>
	/// Update, the second half of Start and all damage and repair methods dereference this, so it
	/// has to be assigned (AddManifest) before they run.
	/// </summary>
	public Manifest manifest;

	public int radarColor = -1;
	
	/// <summary>
	/// Changed to whiteFlag when the crew surrenders or a player ship is lost.
	/// </summary>
	public eParty party;
	
	/// <summary>
	/// Saved in HitCrewDirect just before party switches to whiteFlag, so the original side can
	/// still be read.
	/// </summary>
	private eParty partyBeforeWhiteFlag;
	
	private bool checkedFindTreasureMapInCapturedShip;
	
	/// <summary>
	/// Set by SetPacketPosition; while true Update steers toward angleFromNet and posFromNet
	/// instead of trusting local control alone.
	/// </summary>
	public bool updateFromNet;
	
	public float angleFromNet;
	
	/// <summary>
	/// Stored without CameraMovement.worldOffset; Update adds the offset back when blending.
	/// </summary>
	public Vector3 posFromNet = Vector3.zero;
	
	/// <summary>
	/// Pending-event flags below are filled by Fire and FireMortar and flushed into one string by
	/// GetPacketEvents.
	/// </summary>
	public bool netFire;
	
	/// <summary>
	/// Battery index of the last shot; GetPacketEvents does not reset it, so later packets repeat
	/// the last direction.
	/// </summary>
	public int netFireDir = -1;

	public List<int> netFireCannons;

	/// <summary>
	/// Reset to -1 after each events packet is built.
	/// </summary>
	public int netAmmo = -1;

	public bool netDouble;

	public bool netFireMortar;

	/// <summary>
	/// Starts true so the first events packet carries the full HP set; every hit and repair sets it
	/// again.
	/// </summary>
	public bool netSetHP = true;

	/// <summary>
	/// eParty.num means no attacker; GetPacketEvents resets it after sending.
	/// </summary>
	public eParty netHitByParty = eParty.num;

	/// <summary>
	/// Visual child tilted for rocking and sinking; Awake expects local z of 0 and unit scale and
	/// only logs when they differ.
	/// </summary>
	public Transform hull;

	/// <summary>
	/// Right-hand hull renderer; its material's _HP receives HullCondition(true).
	/// </summary>
	public Renderer hullForDestruction;

	/// <summary>
	/// Filled in Awake with a mirrored clone of hullForDestruction; its _HP receives the left hull
	/// condition.
	/// </summary>
	public Renderer hullForDestructionLeft;

	/// <summary>
	/// Rudder value: SetStern clamps to ±38, SternAdd to ±60, and Update decays it toward 0.
	/// </summary>
	public float stern;
	
	/// <summary>
	/// Width, height and length of the hull, used for turning, rocking, shadow size and repaint
	/// prices.
	/// </summary>
	public Vector3 sizeV = new Vector3(5, 5, 5);
	
	public GameObject sinkingFX;
	
	/// <summary>
	/// Roll angle applied to the hull's local z and damped every frame in Update.
	/// </summary>
	public float pitch = 0.0f;
	
	/// <summary>
	/// Static caches indexed by colour id, so each Hull_/Cabin_ material is loaded once for all
	/// ships; SetColor needs an id from 0 to 31.
	/// </summary>
	[System.NonSerialized]
	static Material[] hullColor;

	[System.NonSerialized]
	static Material[] cabinColor;

	/// <summary>
	/// Copied from the manifest in Start; first field of every packet string.
	/// </summary>
	public int multiplayerID;

	/// <summary>
	/// sail, guns and cargo change wind force, the lower sail fold and cannon reload speed.
	/// </summary>
	public eShipMode mode = eShipMode.sail;

	/// <summary>
	/// Four slots indexed by batteryDirection; null until InitBatteries builds it.
	/// </summary>
	private CannonBattery[] battery;
	
	public int usedRepairKits;
	
	public int usedWoodCraft;
	
	public int usedSailCraft;
	
	/// <summary>
	/// Damage per sail sector (0 front, 1 back) expressed in units of sails, so 1.0 equals one
	/// whole sail.
	/// </summary>
	public float[] sailDamage = new float[2];
	
	[System.NonSerialized]
	static GameObject shadowPrefab;

	[System.NonSerialized]
	static GameObject fireOnWater;
	
	private GameObject shadow;
	
	/// <summary>
	/// Prefab spawned on crew hits and destroyed after 2 seconds.
	/// </summary>
	public GameObject screams;

	/// <summary>
	/// Static, so a scream or collision on any ship delays the next one on every ship; -100 lets
	/// the first event through.
	/// </summary>
	[System.NonSerialized]
	static float soundTime = -100;
	
	public Transform head;
	
	/// <summary>
	/// Amplitude of rocking; Start raises it to 0.2 during a storm.
	/// </summary>
	public float pitchMul = 0.1f;

	/// <summary>
	/// Taken from ShipData in Start; gives a minimum forward force whenever any main sail is set.
	/// </summary>
	private float steamSpeed;
	
	/// <summary>
	/// Static: when true no ship takes hull, crew or general damage; each Start resets it to false.
	/// </summary>
	[System.NonSerialized]
	static bool immune;
	
	/// <summary>
	/// Rolled in Start; for non-player ships each point adds 5% to cannon loading speed.
	/// </summary>
	public int rank;

	public static void SetImmune(bool a)
	{
		immune = a;
	}

 	/// <summary>
 	/// Validates the hull, derives sizeV and the mirrored left hull, places the helmsman head and
 	/// locks the rigidbody so only Update's code turns the ship.
 	/// </summary>
 	public virtual void Awake()
	{
		if(hull.localPosition.z != 0)
			Debug.LogError("Hull pos not 0: "+gameObject.name);
		mode = eShipMode.sail;
		// Fresh per instance so AddSail counts start from zero.
		sailDamage = new float[2];
		sailsCount = new int[2];
		if(hull.localScale != Vector3.one)
			Debug.LogError("Hull scale !=1 "+gameObject.name);
		
		// The barrel marker is only a spawn transform for ThrowBarrel and ThrowOil, so it is
		// hidden.
		if(barrelPos)
			barrelPos.renderer.enabled = false;
		
		if(hullForDestruction)
		{
			// Mesh bounds are in local units, so each axis is scaled by the renderer's local scale
			// below.
			Mesh mesh = ((MeshFilter)hullForDestruction.gameObject.GetComponent(typeof(MeshFilter))).mesh;
			sizeV = mesh.bounds.size;
			// x is doubled because the mesh is one side and the mirrored clone supplies the other:
			// bounds x 3 at scale 1 gives sizeV.x 6.
			sizeV.x *= 2 * hullForDestruction.transform.localScale.x;
			sizeV.y *= hullForDestruction.transform.localScale.y;
			sizeV.z *= hullForDestruction.transform.localScale.z;
			// Clone the hull, negate its x scale to mirror it, and parent it to the original so it
			// moves and rocks with it.
			GameObject go = (GameObject)Instantiate(hullForDestruction.gameObject, hullForDestruction.transform.position, hullForDestruction.transform.rotation);
			float flip = go.transform.localScale.x*-1;
			Vector3 v = go.transform.localScale;
			v.x = flip;
			go.transform.localScale = v;
			go.transform.parent = hullForDestruction.transform;
			hullForDestructionLeft = go.renderer;
		}
		else
		{
			// Fallback size when the ship has no destructible hull.
			sizeV = new Vector3(5, 3, 5);
		}
		
		// The head is a child called Head; without one an empty object is made 30% of the width to
		// the side and 55% of the height up.
		head = hull.Find("Head");
		if(!head)
		{
			GameObject go = new GameObject();
			head = go.transform;
			head.parent = hull;
			head.position = hull.position + new Vector3(sizeV.x*-0.3f, sizeV.y*0.55f, 0);
			Debug.Log("Head not found: "+gameObject.name);
		}
		else
		{
			head.renderer.enabled = false;
		}
		
		// If any SteerWheel exists the head is moved near the first one: 0.8 up, 0.5 back, 0.4 to
		// the left.
		Component[] wheels = GetComponentsInChildren(typeof(SteerWheel));
		SteerWheel sw = wheels.Length > 0 ? (SteerWheel)wheels[0] : null;
		if(sw)
			head.transform.position = sw.transform.position+Vector3.up*0.8f-transform.forward*0.5f+ -transform.right*0.4f;
		
		// Random phase for the rocking sine waves so ships spawned together do not rock in step.
		timeOffset = Random.Range(0.0f, 360.0f);
		
		// Physics may not lift or rotate the ship; Update turns it through the transform, and Sink
		// later relaxes the Y lock so it can go down.
		rigidbody.constraints = RigidbodyConstraints.FreezePositionY | RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationY | RigidbodyConstraints.FreezeRotationZ;
	}

	private Mortar mortar;

	private float mortarAngle;
	
	public float turnSpeed = 0.0f;
	
	public float drag;
	
	public float windForce;

	public float newSpeed;
	
	private float currentSpeed;
	
	public bool anchored;

	public float islandSpeedMul = 1;

	public float islandSpeedMulTime = 1;

	private float timeOffset;

	private int sinkingRotation = 1;

	private float sinkingSpeed;

	private bool sinking;

	/// <summary>
	/// Stores the mortar and applies the current mortarAngle as its local yaw; OnRemoteMoveMortar
	/// calls it again to reapply a new angle.
	/// </summary>
	public virtual void RegisterMortar(Mortar m)
	{
		mortar = m;
		mortar.transform.localEulerAngles = new Vector3(mortar.transform.localEulerAngles.x, mortarAngle, mortar.transform.localEulerAngles.z);
	}
	
	public virtual float GetMortarAngle()
	{
		return mortarAngle;
	}
	
	/// <summary>
	/// Turns 45 degrees per call and wraps into 0..360: 0 becomes -45, then 315. The angle changes
	/// even with no mortar, but only a registered mortar turns, notifies the network and returns
	/// true.
	/// </summary>
	public virtual bool MoveMortar()
	{
		mortarAngle -= 45;
		if(mortarAngle < 0)
			mortarAngle += 360;
		
		if(mortar)
		{
			mortar.transform.localEulerAngles = new Vector3(mortar.transform.localEulerAngles.x, mortarAngle, mortar.transform.localEulerAngles.z);
			if(MultiplayerGame.instance)
				MultiplayerGame.instance.OnMoveMortar(this, mortarAngle);
			return true;
		}
		else
			return false;
	}

	public virtual void OnRemoteMoveMortar(float angle)
	{
		mortarAngle = angle;
		if(mortar)
			RegisterMortar(mortar);
	}

	public virtual Mortar GetMortar()
	{
		return mortar;
	}
	
	/// <summary>
	/// Returns true whenever a mortar exists and an explball is in the hold, even if mortar.Fire
	/// refuses; ammo is spent and the network flag set only on a real shot.
	/// </summary>
	public virtual bool FireMortar()
	{
		if(mortar && manifest.hold.GetCount(eCargo.explball) > 0)
		{
			if(mortar.Fire())
			{
				manifest.hold.Add(eCargo.explball, -1);
				
				netFireMortar = true;
				if(MultiplayerGame.instance)
					MultiplayerGame.instance.OnShipShoot(this);
			}
			return true;
		}
		return false;
	}

	/// <summary>
	/// Expects three CannonBattery children, each stored at the slot of its dir; slot 1 is then
	/// always replaced by a mirrored clone of slot 0. Every slot must be filled before the Init
	/// loop gives each battery its gun count from the manifest.
	/// </summary>
	public virtual void InitBatteries ()
	{
		Component[] found = gameObject.GetComponentsInChildren(typeof(CannonBattery));
		battery = new CannonBattery[4];
		if(found.Length != 3)
			Debug.LogError("Ilosc baterii !=3 na " + gameObject.name + " " + found.Length);
		foreach (CannonBattery b in found) {
			battery[(int)b.dir] = b;
		}
		if(battery[0])
		{
			GameObject go = battery[0].gameObject;
			GameObject leftBattery = (GameObject)Instantiate(go, go.transform.position, go.transform.rotation);
			leftBattery.transform.parent = go.transform.parent;
			leftBattery.name = "Battery_left";
			
			battery[1] = (CannonBattery)(leftBattery.GetComponent(typeof(CannonBattery)));
			battery[1].FlipX();
		}
		for(int i=0; i<4; i++)
			if(!battery[i])
				Debug.LogError("Brak baterii"+i+"nastatku "+gameObject.name);
		
		for(int i=0; i<4; i++)
			battery[i].Init(this, manifest.GetGunsCount(i));
	}

	/// <summary>
	/// Takes one cannon from the first battery, in slot order, that still has one, and lowers that
	/// battery's manifest count to match.
	/// </summary>
	public virtual void RemoveOneCannon ()
	{
		if(battery != null)
		{
			for(int i=0; i<4; i++)
				if(battery[i].GetExistingCannons() > 0)
			{
				battery[i].RemoveOneCannon();
				manifest.SetGuns(i, manifest.GetGunsCount(i)-1);
				break;
			}
		}
	}

	/// <summary>
	/// Coroutine: registers the ship, tints the hull by condition, adds a shadow and batteries,
	/// then after two frames reads ShipData values and sail counts.
	/// </summary>
	public virtual IEnumerator Start()
	{
		immune = false;
		if(manifest != null)
		{
			multiplayerID = manifest.multiplayerID;
			// Random.Range with ints excludes the upper bound, hence +1 to make the maximum rank
			// reachable.
			rank = Random.Range( ShipData.GetShipMinRank(manifest), ShipData.GetShipMaxRank(manifest)+1 );
		}

		// Stays registered until Sink, OnDestroy or OnRemoteDestroy removes it.
		ShipsManager.Add(this);

		if(hullForDestruction)
		{
			hullForDestruction.material.SetFloat("_HP", HullCondition(true));
		}
		if(hullForDestructionLeft)
		{
			hullForDestructionLeft.material.SetFloat("_HP", HullCondition(false));
		}
		
		if(hullForDestruction)
		{
			if(!shadowPrefab)
				shadowPrefab = (GameObject)Resources.Load("ShipShadow");
			
			shadow = (GameObject)Instantiate(shadowPrefab);
			shadow.transform.parent = hull;
			// Shadow scale from hull size: sizeV (6, 3, 20) gives (11.2, 18, 1).
			shadow.transform.localScale = new Vector3(sizeV.x*1.2f + 4, sizeV.z*0.9f, 1);
		}
		
		InitBatteries();

		// sailsCount, filled through AddSail, is read only after these two frames.
		yield return null;
		yield return null;
		
		ShipDataElement sd = ShipData.Get(manifest.typeID);
		steamSpeed = sd.steamSpeed;
		deadAngleCos = sd.GetDeadAngleCos(manifest);
		deadAngle = sd.GetDeadAngle(manifest);
		// Ships without sails stop here, which also keeps the divisions below off a zero maximum;
		// the storm rocking setting is skipped for them.
		if(ShipData.GetSail(manifest) < 1)
			yield break;
		
		// Initial damage from missing sail points: max 100, current 60, 3 front sails gives
		// sailDamage[0] = 0.4 * 3 = 1.2.
		float damage = ShipData.GetSail(manifest) - manifest.sail;
		float dp = damage/ShipData.GetSail(manifest);
		dp *= sailsCount[0];
		sailDamage[0] = dp;
		
		damage = ShipData.GetSail(manifest) - manifest.sailBack;
		dp = damage/ShipData.GetSail(manifest);
		dp *= sailsCount[1];

		sailDamage[1] = dp;

		if(Weather.storm)
			pitchMul = 0.2f;
	}

	/// <summary>
	/// Number of Sail objects per sector, counted through AddSail.
	/// </summary>
	private int[] sailsCount = new int[2];
	
	float sailArea;

	private float turn = 5f;

	/// <summary>
	/// Nominal speed: Update uses x for wind at a negative windDot, blends x and y for other winds,
	/// and z scales rudder response.
	/// </summary>
	private Vector3 speed = new Vector3(1, 0.8f, 1);

	public virtual void AddBattery(CannonBattery b, batteryDirection direction)
	{
		// Overwrites a slot, so the battery array must already exist.
		battery[(int)direction] = b;
	}

	/// <summary>
	/// Clamps crew to at least 0 and each hull side to at least 10, so a newly attached ship never
	/// starts dead, then applies upgrade multipliers; they stack, so upgrades 12 and 10 together
	/// give x * 1.32.
	/// </summary>
	public virtual void AddManifest(Manifest m)
	{
		if(m.crew < 0)
			m.crew = 0;
		if(m.hull < 10)
			m.hull = 10;
		if(m.hullLeft < 10)
			m.hullLeft = 10;
		manifest = m;
		speed = ShipData.GetSpeed(m.typeID);
		if(manifest.upgrade.Has(12) )
		{
			speed.x *= 1.1f;
			speed.y *= 1.1f;
		}
		if(manifest.upgrade.Has(10) )
			speed.x *= 1.2f;
		if(manifest.upgrade.Has(11) )
			speed.y *= 1.2f;
		if(manifest.upgrade.Has(13) )
			speed.z *= 1.3f;
	}
	
	/// <summary>
	/// Packs four battery counts into base-100 digits: 3, 3, 1, 0 gives 3 + 300 + 10000 = 10303.
	/// Each battery needs fewer than 100 cannons for the digits to stay apart.
	/// </summary>
	public virtual int GetPackedGunsCount()
	{
		if(battery == null) return 0;

		int g = 0;
		if(battery[0])
			g += battery[0].GetExistingCannons();
		if(battery[1])
			g += battery[1].GetExistingCannons()*100;
		if(battery[2])
			g += battery[2].GetExistingCannons()*100*100;
		if(battery[3])
			g += battery[3].GetExistingCannons()*100*100*100;
		return g;
	}

	public virtual int GetGunsCount(int b)
	{
		return battery != null ? battery[b].GetExistingCannons() : 0;
	}

	public virtual int GetGunsTotalCount()
	{
		if(battery == null) return 0;
		
		int g = 0;
		if(battery[0])
			g += battery[0].GetExistingCannons();
		if(battery[1])
			g += battery[1].GetExistingCannons();
		if(battery[2])
			g += battery[2].GetExistingCannons();
		if(battery[3])
			g += battery[3].GetExistingCannons();
		return g;
	}
	
	/// <summary>
	/// Loads the hull and cabin material for id i once into the shared static caches, then puts
	/// them on both hull halves and their direct children.
	/// </summary>
	public virtual void SetColor (int i)
	{
		if(hullColor == null)
			hullColor = new Material[32];
		if(cabinColor == null)
			cabinColor = new Material[32];
		if(!hullColor[i])
			hullColor[i] = Resources.Load("Materials/Hull_"+i) as Material;
		if(!cabinColor[i])
			cabinColor[i] = Resources.Load("Materials/Cabin_"+i) as Material;
		
		if(hullForDestruction)
		{
			hullForDestruction.material = hullColor[i];
			foreach (Transform t in hullForDestruction.transform)
			{
				t.renderer.material = cabinColor[i];
			}
		}
		if(hullForDestructionLeft)
		{
			hullForDestructionLeft.material = hullColor[i];
			foreach (Transform t in hullForDestructionLeft.transform)
			{
				t.renderer.material = cabinColor[i];
			}
		}
	}

	/// <summary>
	/// Layout of colors: 0-3 hull channels, 4-5 rig wood, 6 sails; arrays with fewer than 7 entries
	/// are ignored.
	/// </summary>
	public virtual void SetCustomColors (Color[] colors)
	{
		if(colors == null || colors.Length < 7)
			return;

		Color d = new Color();

		if(hullForDestruction)
		{
			hullForDestruction.material.SetColor("_Color1", colors[0]);
			hullForDestruction.material.SetColor("_Color2", colors[1]);
			hullForDestruction.material.SetColor("_Color3", colors[2]);
			hullForDestruction.material.SetColor("_Color4", colors[3]);
			
			// The hull's _ColorS is read from the right hull and reused on all cabin children;
			// with no right hull it stays a default all-zero colour.
			d = hullForDestruction.material.GetColor("_ColorS");
			
			// Cabin children get the hull colours in a different order: their channels 1, 2 and 3
			// take entries 2, 1 and 3.
			foreach (Transform t in hullForDestruction.transform)
			{
				t.renderer.material.SetColor("_Color1", colors[2]);
				t.renderer.material.SetColor("_Color2", colors[1]);
				t.renderer.material.SetColor("_Color3", colors[3]);
				t.renderer.material.SetColor("_ColorS", d);
			}
		}

		if(hullForDestructionLeft)
		{
			hullForDestructionLeft.material.SetColor("_Color1", colors[0]);
			hullForDestructionLeft.material.SetColor("_Color2", colors[1]);
			hullForDestructionLeft.material.SetColor("_Color3", colors[2]);
			hullForDestructionLeft.material.SetColor("_Color4", colors[3]);
			
			foreach (Transform t in hullForDestructionLeft.transform)
			{
				t.renderer.material.SetColor("_Color1", colors[2]);
				t.renderer.material.SetColor("_Color2", colors[1]);
				t.renderer.material.SetColor("_Color3", colors[3]);
				t.renderer.material.SetColor("_ColorS", d);
			}
		}

		// Every descendant named Rig or carrying a RigElement, but not a Sail, has only materials
		// whose name contains wood_rig recoloured.
		Component[] children = gameObject.transform.GetComponentsInChildren(typeof(Transform));

		foreach (Component c in children) 
		{			
			if(c.gameObject.name == "Rig" || c.gameObject.GetComponent(typeof(RigElement)))
			{
				if(!c.gameObject.GetComponent(typeof(Sail)))
				{
					if(c.gameObject.renderer != null)
					{
						if(c.gameObject.renderer.materials != null)
						{
							for(int i=0; i<c.gameObject.renderer.materials.Length; i++)
							{
								if(c.gameObject.renderer.materials[i].name.ToLower().Contains("wood_rig"))
								{
									c.gameObject.renderer.materials[i].SetColor("_Color2", colors[4]);
									c.gameObject.renderer.materials[i].SetColor("_Color4", colors[5]);
								}
							}
						}
					}
				}
			}
		}
		
		
		// Both the current sail material and its materialNormal are tinted, so a sail that swaps
		// materials keeps its colour.
		Component[] sails = gameObject.GetComponentsInChildren(typeof(Sail));

		foreach (Sail sail in sails) 
		{
			if(sail.gameObject.renderer != null)
				if(sail.gameObject.renderer.material)
					sail.gameObject.renderer.material.color = colors[6];
			if(sail.materialNormal)
				sail.materialNormal.color = colors[6];
		}
		
		return;
	}

	/// <summary>
	/// Reads back the seven colours in SetCustomColors' layout; entries for missing parts keep the
	/// default all-zero colour.
	/// </summary>
	public virtual Color[] GetCustomColors () 
	{
		Color[] cl = new Color[7];
		
		if(hullForDestruction)
		{
			cl[0] = hullForDestruction.material.GetColor("_Color1");
			cl[1] = hullForDestruction.material.GetColor("_Color2");
			cl[2] = hullForDestruction.material.GetColor("_Color3");
			cl[3] = hullForDestruction.material.GetColor("_Color4");
		}
		
		Component[] children = gameObject.transform.GetComponentsInChildren(typeof(Transform));
		
		bool emptyRig = false;
		foreach (Component c in children) 
		{	
			if(c.gameObject.name == "Rig" || c.gameObject.GetComponent(typeof(RigElement)))
			{
				if(!c.gameObject.GetComponent(typeof(Sail)))
				{
					if(c.gameObject.renderer != null)
					{
						if(c.gameObject.renderer.materials != null)
						{
							for(int i=0; i<c.gameObject.renderer.materials.Length; i++)
							{
								if(c.gameObject.renderer.materials[i].name.ToLower().Contains("wood_rig"))
								{
									cl[4] = c.gameObject.renderer.materials[i].GetColor("_Color2");
									cl[5] = c.gameObject.renderer.materials[i].GetColor("_Color4");
									// emptyRig becomes true once a wood_rig material has been
									// read, which ends both loops so the first match wins.
									emptyRig = true;
									break;
								}
							}
						}
					}
				}
			}
			if(emptyRig)
				break;
		}
		
		
		Component[] sails = gameObject.GetComponentsInChildren(typeof(Sail));

		// The sail colour comes from the first sail that has a material.
		foreach (Sail sail in sails) 
		{
			if(sail.gameObject.renderer != null)
				if(sail.gameObject.renderer.material)
			{
				cl[6] = sail.gameObject.renderer.material.color;
				break;
			}
		}
		
		return cl;
	}

	/// <summary>
	/// Both arrays need at least 7 entries; each changed entry adds a cost from hull size or part
	/// counts. With sizeV (6, 3, 20): channel 0 costs round(4.8) = 5, channel 1 costs 3, channel 2
	/// round(2.8) = 3, channel 3 round(2.1) = 2.
	/// </summary>
	public virtual int GetRepaintShipPrice (Color[] initialColors, Color[] colors)
	{
		int summ = 0;
		int a = 0;

		if(initialColors[0] != colors[0])
		{
			a = Mathf.RoundToInt(sizeV.x*sizeV.z*0.04f);
			summ += a;
		}

		if(initialColors[1] != colors[1])
		{
			a = Mathf.RoundToInt(sizeV.y*sizeV.z*2*0.025f);
			summ += a;
		}
		
		if(initialColors[2] != colors[2])
		{
			a = Mathf.RoundToInt(sizeV.z*2*0.07f);
			summ += a;
		}
		
		if(initialColors[3] != colors[3])
		{
			a = Mathf.RoundToInt(sizeV.y*sizeV.z*2/4*0.07f);
			summ += a;
		}
		
		int rigsWood = 0;
		int yards = 0;
		int sails = 0;
		Component[] children = gameObject.transform.GetComponentsInChildren(typeof(Transform));

		// Masts price entry 4, yards and backyards price entry 5, and every Sail prices entry 6; 3
		// masts cost round(2.1) = 2.
		foreach (Component c in children) 
		{	
			RigElement re = (RigElement)c.gameObject.GetComponent(typeof(RigElement));
			if(re != null && !c.gameObject.GetComponent(typeof(Sail)))
			{
				if(re.type == RigType.mast)
					rigsWood++;
				else if(re.type == RigType.yard || re.type == RigType.backyard)
					yards++;
			}

			if(c.gameObject.GetComponent(typeof(Sail)))
			{
				sails++;
			}
		}

		if(initialColors[4] != colors[4])
		{
			a = Mathf.RoundToInt(rigsWood*0.7f);
			summ += a;
		}
		
		if(initialColors[5] != colors[5])
		{
			a = Mathf.RoundToInt(yards*0.7f);
			summ += a;
		}

		if(initialColors[6] != colors[6])
		{
			a = Mathf.RoundToInt(sails*1.0f);
			summ += a;
		}

		return summ;
	}

	public virtual void SetParty(eParty p)
	{
		party = p;
	}
	
	/// <summary>
	/// Forward component of the rigidbody velocity as computed in the last Update.
	/// </summary>
	public virtual float GetSpeed()
	{
		return currentSpeed;
	}

	public virtual Vector3 GetNominalSpeed()
	{
		return speed;
	}

	public virtual float GetSpeedKN()
	{
		return currentSpeed*19.4385f;
	}

	/// <summary>
	/// Formats one decimal from the truncated value: currentSpeed 2 gives 38, shown as 3.8; -1.5
	/// gives -29, shown as -2.9. Truncation toward zero makes anything that rounds to 0 show as 0.
	/// </summary>
	public virtual string GetSpeedKNString()
	{
		int s = (int)(currentSpeed*19.4385f);
		string res;
		if(s > 0)
			res = string.Empty +(s/10)+ "." +(s%10);
		else if(s > -1)
			res = "0";
		else
		{
			s *= -1;
			res = "-"+(s/10)+ "." +(s%10);
		}
		return res;
	}

	public virtual eParty GetPartyBeforWhiteFlag()
	{
		return partyBeforeWhiteFlag;
	}

	public virtual bool DidCheckedFindTreasureMapInCapturedShip()
	{
		return checkedFindTreasureMapInCapturedShip;
	}

	public virtual void SetCheckedFindTreasureMapInCapturedShip()
	{
		checkedFindTreasureMapInCapturedShip = true;
	}

	/// <summary>
	/// The int is cast straight to eCargo, so it must be a valid cargo index.
	/// </summary>
	public virtual int GetCargoCount(int i)
	{
		return manifest.hold.GetCount((eCargo)i);
	}

	public virtual int AddAmmo(int i, int j)
	{
		return manifest.hold.Add((eCargo)i, j);
	}

	public virtual int GetAmmo(int i)
	{
		return manifest.hold.GetCount((eCargo)i);
	}

	public virtual void AddSail(int i)
	{
		sailsCount[i] ++;
	}

	/// <summary>
	/// Integer division: sail 95 and sailBack 40 give 13 cloth.
	/// </summary>
	public virtual int GetSailClothCountForRecycle()
	{
		return (manifest.sail + manifest.sailBack) / 10;
	}

	public virtual int GetWoodsCountForRecycle()
	{
		return (manifest.hull + manifest.hullLeft) / 10;
	}

	public virtual int GetGunsCountForRecycle()
	{
		return GetGunsTotalCount();
	}

	/// <summary>
	/// Replaced in Start by the ShipData value; winds at or beyond this cosine give the small
	/// negative force in Update.
	/// </summary>
	public float deadAngleCos = 0.95f;

	public float deadAngle = 0.2f;

	/// <summary>
	/// ChangeSailState walks this forward and wraps from back to none.
	/// </summary>
	public eSailState sailState = eSailState.none;
	
	/// <summary>
	/// Fold of the front, back and lower sails, each from 0 (furled) to 1 (set).
	/// </summary>
	private float[] sailFold = new float[3];
	
	public virtual void Update()
	{
		// Island probe runs about every 0.93 s plus x / 10000, so ships at different x check at
		// different moments: x 5000 waits 1.43 s.
		if(islandSpeedMulTime < Time.time)
		{
			islandSpeedMulTime = Time.time + 0.93f + (transform.position.x / 10000);
			// The probe point lies 60% of the hull length ahead; land there sets islandSpeedMul to
			// 0, which drags speed down below.
			if(OpenWorldGenerator.IsPointOnIsland(transform.position + transform.forward*sizeV.z*0.6f))
				islandSpeedMul = 0;
			else
				islandSpeedMul = 1;
		}

		if(IsAlive())
		{
			float silkMul = 1;
			if(manifest.upgrade.Has(9))
				silkMul = 2;

			// Fold rate peaks mid-way: fold 0.5 gives min(0.3, 0.55) = 0.3, fold 0 or 1 gives
			// 0.05, so sails start and finish slowly. Front rate is 1.5x, back 2x, lower 3.5x;
			// upgrade 9 doubles all.
			float foldSpeed = silkMul * 1.5f * Mathf.Min(0.3f, 0.55f - Mathf.Abs(sailFold[0] - 0.5f));
			if(sailState == eSailState.full || sailState == eSailState.front)
				sailFold[0] = Mathf.Min(sailFold[0] + Time.deltaTime * foldSpeed, 1.0f);
			else
				sailFold[0] = Mathf.Max(sailFold[0] - Time.deltaTime * foldSpeed, 0.0f);
			
			foldSpeed = silkMul * 2 * Mathf.Min(0.3f, 0.55f - Mathf.Abs(sailFold[1] - 0.5f));
			if(sailState == eSailState.full || sailState == eSailState.back)
				sailFold[1] = Mathf.Min(sailFold[1] + Time.deltaTime * foldSpeed, 1.0f);
			else
				sailFold[1] = Mathf.Max(sailFold[1] - Time.deltaTime * foldSpeed, 0.0f);

			foldSpeed = silkMul * 3.5f * Mathf.Min(0.3f, 0.55f - Mathf.Abs(sailFold[2] - 0.5f));
			// The lower sail follows mode rather than sailState.
			if(mode == eShipMode.sail)
				sailFold[2] = Mathf.Min(sailFold[2] + Time.deltaTime * foldSpeed, 1.0f);
			else
				sailFold[2] = Mathf.Max(sailFold[2] - Time.deltaTime * foldSpeed, 0.0f);

			// At anchor the ship faces windAngle + 180 and its velocity is zeroed, skipping the
			// whole force model.
			if(anchored)
			{
				float headToWind = Weather.windAngle + 180;
				transform.localEulerAngles = new Vector3(transform.localEulerAngles.x, headToWind, transform.localEulerAngles.z);
				rigidbody.velocity = Vector3.zero;
			}
			else
			{
				currentSpeed = Vector3.Dot(rigidbody.velocity, transform.forward);
				if(clampSpeed > 0)
					currentSpeed = Mathf.Clamp(currentSpeed, -clampSpeed, clampSpeed );
				// Moves speed toward speed * islandSpeedMul at 2 * deltaTime per frame, so on land
				// the ship slows over about half a second.
				currentSpeed = Mathf.Lerp(currentSpeed, currentSpeed*islandSpeedMul, Time.deltaTime*2);

				
				if(updateFromNet)
				{
					//implementing networking - setting the position of the ship
					//using the data sent from the master
					float angleDiff = angleFromNet - transform.localEulerAngles.y;
					// Wraps the difference into -180..180: heading 350 toward 10 gives -340, then
					// +20, so SternRight. The rudder is nudged rather than the heading set.
					if( angleDiff > 180f )
						 angleDiff -= 360;
					else if( angleDiff < -180 )
						 angleDiff += 360;
					if( angleDiff > 0 )
						SternRight();
					else if( angleDiff < 0 )
						SternLeft();
					
					// Blends 2 * deltaTime of the gap per frame, each axis capped at 90 units.
					Vector3 posDiff = posFromNet + CameraMovement.worldOffset - transform.position;
					
					//prevents sudden jumps of the ships
					posDiff.x = Mathf.Clamp(posDiff.x, -90, 90);
					posDiff.z = Mathf.Clamp(posDiff.z, -90, 90);
					transform.position += posDiff * Time.deltaTime * 2;
				}

				stern = Mathf.Lerp(stern, 0, Time.deltaTime);
				
				// Speed is clamped to 0.5..2 so a stopped or reversing ship can still turn: speed
				// 1, speed.z 1, stern 20 gives 3 degrees per second before the sail term, which
				// shrinks with hull length.
				float forwardSpeedControl = Mathf.Clamp(currentSpeed, 0.5f, 2) * 0.15f * speed.z;
				turnSpeed = forwardSpeedControl * stern + GetSailTurnPower()*110/sizeV.z;
				
				transform.Rotate(0.0f, Time.deltaTime * turnSpeed, 0);

				// windDot is the cosine between the wind direction and the ship's backward axis;
				// at or above deadAngleCos only a fixed -0.1 force applies, never squared.
				float windDot = Vector3.Dot(Weather.windDir, -transform.forward);
				if(windDot >= deadAngleCos)
					windForce = -0.1f;
				else
				{
					if(windDot < 0)
						windForce = Weather.windStrength*speed.x*0.1f;
					else if(windDot < deadAngleCos)
					{
						// Blend weight (1 - windDot / deadAngleCos)^4: windDot 0 gives 1 (all
						// speed.x), windDot 0.475 with cosine 0.95 gives 0.0625 (mostly speed.y).
						float dp = 1-windDot / deadAngleCos;
						dp*=dp;
						dp*=dp;
						windForce = Weather.windStrength* 0.1f *Mathf.Lerp(speed.y, speed.x, dp);
					}
					windForce *= windForce;//suqare of wind power
					// Scaled by set sail area and sail condition, then by mode (sail 1.44, cargo
					// 0.16) and by rum (1.21).
					windForce *= GetSailArea()*SailCondition();
					if(mode == eShipMode.sail)
						windForce *= 1.44f;
					if(mode == eShipMode.cargo)
						windForce *= 0.16f;
					if(usesRum)
						windForce *= 1.21f;
				}
				
				// Floor from steamSpeed whenever any main sail is set, even in the dead angle:
				// steamSpeed 5 gives at least 0.25.
				if(GetSailArea() > 0 && windForce < 0.01f*steamSpeed*steamSpeed)
					windForce = 0.01f*steamSpeed*steamSpeed;
				
				// Reversing drag is negative and four times stronger, so subtracting it pushes
				// speed back toward zero: speed -1 gives drag about -0.151.
				if(currentSpeed < 0)
					drag = -currentSpeed*currentSpeed*4/26.46531f;
				else
				{
					drag =  Mathf.Abs(stern*0.002f) + currentSpeed*currentSpeed*1/26.46531f;
					if(GetSailArea() < 0.4f)
					{
						// With sails mostly furled (area under 0.4) drag becomes drag * 1.4 +
						// 0.25, and upgrade 14 triples that.
						drag = drag*1.4f+0.25f;
						if(manifest.upgrade.Has(14))
							drag *= 3;
					}
				}
				
				// Velocity is set only along forward each frame, so sideways velocity from
				// collisions is discarded.
				newSpeed = currentSpeed + (windForce-drag)*Time.deltaTime;
				
				// The target advances at the ship's own speed so it keeps moving between position
				// packets.
				if(updateFromNet)
					posFromNet += transform.forward*newSpeed*Time.deltaTime;
				rigidbody.velocity = transform.forward*newSpeed;
			}

			// Cancels timeScale so rocking runs in real time; at timeScale 0 the sine phase
			// freezes at timeOffset.
			float realTimeMul;
			if(Time.timeScale > 0)
				realTimeMul = 1/Time.timeScale;
			else
				realTimeMul = 0;

			// Damping grows with pitch squared, so large rolls settle fast and small ones slowly.
			pitch -= Mathf.Abs(pitch)*pitch*pitchMul*Time.deltaTime;

			// Heel from side wind on the sails minus a turning term; the random sine swell only
			// counts as far as this heel is small, and narrower hulls respond more.
			float turn = Vector3.Dot(Weather.windDir, transform.right)*GetSailArea() - turnSpeed*currentSpeed*0.01f;
			pitch -= (turn*10 + (1-Mathf.Abs(turn))* (Mathf.Sin(timeOffset+Time.time*realTimeMul)*4))*Time.deltaTime*5/sizeV.x;

			// Fore-aft rocking amplitude pitchMul * 400 / max(length, 18): pitchMul 0.1 on an
			// 18-long hull gives about 2.2 degrees; longer hulls rock less.
			float p = Mathf.Sin(timeOffset+Time.time*realTimeMul*0.82f + currentSpeed*0.01f) * pitchMul * 400 / Mathf.Max(sizeV.z, 18f);
			
			hull.localEulerAngles = new Vector3(p, hull.localEulerAngles.y, pitch);
		}
		else
		{
			// Dead ship: speed bleeds off, the hull rolls in sinkingRotation's direction while
			// still upright, and sinking speed grows 0.05 per second until the ship passes y -20
			// and is destroyed.
			currentSpeed = Mathf.Lerp(currentSpeed, 0, Time.deltaTime*0.3f);

			float c = Vector3.Dot(hull.up, Vector3.up);
			if(c > 0)
			{
				hull.Rotate(0, 0, Time.deltaTime * 5 * sinkingRotation*c);
				hull.Rotate(Time.deltaTime*c, 0, 0);
			}
			sinkingSpeed += Time.deltaTime*0.05f;
			
			if(transform.position.y > -20)
				rigidbody.velocity = transform.forward*currentSpeed - transform.up*sinkingSpeed;
			else
			{
				Destroy(gameObject);
				if(MultiplayerGame.instance)
					MultiplayerGame.instance.OnDestroyedShip(this);
			}
		}
	}

	/// <summary>
	/// Moves horizontally by dir * deltaTime, so it expects to be called every frame a push lasts.
	/// </summary>
	public virtual void PushTo(Vector3 dir)
	{
		dir.y = 0;
		transform.position = transform.position + dir * Time.deltaTime;
	}

	public virtual void SetStern(float v)
	{
		stern = Mathf.Clamp(v, -38, 38);
	}
	
	public virtual void SternAdd(float v)
	{
		// Rate-based: SternRight and SternLeft add 40 units per second, capped at ±60.
		stern = Mathf.Clamp(stern + v*Time.deltaTime, -60f, 60);
	}
	
	public virtual void SternRight()
	{
		SternAdd(40);
	}
	
	public virtual void SternLeft()
	{
		SternAdd(-40);
	}
	
	public virtual void SetSailState(eSailState s)
	{
		sailState = s;
	}

	public virtual void FullSail()
	{
		sailState = eSailState.full;
	}

	public virtual void FrontSail()
	{
		sailState = eSailState.front;
	}

	public virtual void BackSail()
	{
		sailState = eSailState.back;
	}

	public virtual void HalfSail()//back sail
	{
		sailState = eSailState.back;
	}

	public virtual void Stop()
	{
		sailState = eSailState.none;
	}

	/// <summary>
	/// Advanced mode steps to the next sail state and wraps from back to none; simple mode toggles
	/// full and none, so any state other than full becomes full.
	/// </summary>
	public virtual void ChangeSailState(bool advanced)
	{
		if(advanced)
		{
			if(sailState == eSailState.back)
				sailState = eSailState.none;
			else
				sailState = (eSailState)((int)(sailState)+1);
		}
		else
		{
			if(sailState == eSailState.full)
				sailState = eSailState.none;
			else
				sailState = eSailState.full;
		}
	}

	/// <summary>
	/// Front fold minus back fold, with the sign flipped by the wind side: equal folds give 0,
	/// front alone gives ±1.
	/// </summary>
	public virtual float GetSailTurnPower()
	{
		float t = Vector3.Dot(Weather.windDir, transform.right);

		float r = sailFold[0] - sailFold[1];

		if(t <= 0)
			return -r;
		else
			return r;
	}
	
	/// <summary>
	/// Mean of the front and back folds, 0 to 1; the lower sail is not counted.
	/// </summary>
	public virtual float GetSailArea()
	{
		return (sailFold[0] + sailFold[1])/2;
	}

	public virtual int GetCrewCount()
	{
		return manifest.crew;
	}

	/// <summary>
	/// Sail reports only the front sector; other types return 0.
	/// </summary>
	public virtual float GetHP (hpType t)
	{
		switch(t)
		{
		case hpType.hull:
			return manifest.hull;
		case hpType.sail:
			return manifest.sail;
		case hpType.crew:
			return manifest.crew;
		}
		return 0;
	}

	public virtual float HullCondition (bool right)
	{
		return HullCondition(manifest, right);
	}

	/// <summary>
	/// Fraction of the maximum hull left on one side: right reads hull, left reads hullLeft.
	/// </summary>
	public static float HullCondition(Manifest m, bool right)
	{
		if(right)
			return m.hull*1.0f/ShipData.GetHull(m);
		else
			return m.hullLeft*1.0f/ShipData.GetHull(m);
	}

	public virtual float CrewCondition()
	{
		// Maximum at least 1 so ship types without crew do not divide by zero.
		float all = Mathf.Max(1.0f, (float)ShipData.GetCrew(manifest));
		return manifest.crew/all;
	}

	/// <summary>
	/// Multipliers stack: a rank 3 AI ship with upgrade 17, full crew, in sail mode gives 0.7 * 1.2
	/// * 1.15 = 0.966. Guns mode with sails none gives 1.2x; any other case returns plain crew
	/// condition without multipliers.
	/// </summary>
	public virtual float CrewLoadCannonSpeed ()
	{
		float strengthMul = 1;
		if(manifest.upgrade.Has(17))
			strengthMul = 1.2f;
		if( party == eParty.player && Player.upgrade.Has(5))
			strengthMul *= 1.1f;
		if( party != eParty.player && rank > 0 )
			strengthMul *= 1 + 0.05f*rank;

		if(mode == eShipMode.sail)
		{
			return CrewCondition()*0.7f*strengthMul;
		}
		else if(mode == eShipMode.guns && sailState == eSailState.none)
		{
			return CrewCondition()*1.2f*strengthMul;
		}

		return CrewCondition();
	}

	public virtual float SailCondition ()
	{
		float all = Mathf.Max(1.0f, (float)ShipData.GetSail(manifest));
		// Mean of both sectors over the per-sector maximum: sail 100, sailBack 50, maximum 100
		// gives 0.75.
		return (manifest.sail + manifest.sailBack)*0.5f/all;
	}

	public virtual float SailConditionFront ()
	{
		float all = Mathf.Max(1.0f, (float)ShipData.GetSail(manifest));
		return manifest.sail/all;
	}

	public virtual float SailConditionBack ()
	{
		float all = Mathf.Max(1.0f, (float)ShipData.GetSail(manifest));
		return manifest.sailBack/all;
	}

	public virtual float SailSectorCondition(bool front)
	{
		return SailSectorCondition(manifest, front);
	}

	public static float SailSectorCondition(Manifest m, bool front)
	{
		float all = 1.0f/Mathf.Max(1.0f, (float)ShipData.GetSail(m));
		return !front ? m.sailBack * all : m.sail * all;
	}

	public virtual float GetSailFold (int back)
	{
		// Adds 0.1 so even furled sails take 10% of a hit; back is a sailFold index.
		return Mathf.Min(sailFold[back] + 0.1f, 1); 
	}

	public virtual float GetLowerSailFold()
	{
		return Mathf.Min(sailFold[2] + 0.1f, 1); 
	}


	/// <summary>
	/// Entry point for all damage. The network flags are set before the alive check, so a dead ship
	/// still reports HP. Unknown types put 10% on sails, 10% straight on crew and all of it on the
	/// hull; expl hits the hull with a 1% chance of fire.
	/// </summary>
	public virtual void Hit (float damage, hpType t, eParty byParty)
	{
		if(immune)
			return;
		if(IsMultiplayerClient())//only the master client can determine the damage taken by ships
			return;

		netSetHP = true;
		netHitByParty = byParty;

		if(!IsAlive())
			return;

		switch(t)
		{
		case hpType.sail:
			HitSail(damage, byParty);
			break;
		case hpType.crew:
			HitCrew(damage, byParty);
			break;
		case hpType.expl:
			HitHull (damage, byParty);
			if(Random.Range(0, 100) < 1)
				SetFire();
			break;
		default:
			HitSail(damage/10, byParty);
			HitCrewDirect(damage/10, byParty);
			HitHull(damage, byParty);
			
			break;
		}

		// Hit events are reported only when the attacker is known, eParty.num meaning none.
		if(byParty != eParty.num)
		{
			if(MultiplayerGame.instance)
				MultiplayerGame.instance.OnShipHit(party, byParty);
		}
	}

	/// <summary>
	/// CannonBall.hitPos must hold the impact point before this runs; hits behind the ship's centre
	/// land on the back sector.
	/// </summary>
	public virtual void HitSail (float damage, eParty byParty)
	{
		if(ShipData.GetSail(manifest) < 1)
			return;

		float f = Vector3.Dot(transform.forward, CannonBall.hitPos-transform.position);
		int back = 0;
		if(f < 0)
			back = 1;
		
		// Damage is scaled by the fold and randomly rounded; mission and multiplayer tallies count
		// only the points actually removed.
		damage *= GetSailFold(back);
		damage = ProcessDamage(damage);
		
		if(back == 0)
		{
			if(!isMultiplayer && party != Player.party)
				Player.missionDamage += (int)Mathf.Min(manifest.sail, damage);

			if(MultiplayerGame.instance)
				MultiplayerGame.instance.AddReceivedSailDamage(party, Mathf.Min(manifest.sail, damage), byParty);

			manifest.sail = (int)Mathf.Max(manifest.sail - damage, 0);
		}
		else
		{
			if(!isMultiplayer && party != Player.party)
				Player.missionDamage += (int)Mathf.Min(manifest.sailBack, damage);

			if(MultiplayerGame.instance)
				MultiplayerGame.instance.AddReceivedSailDamage(party, Mathf.Min(manifest.sailBack, damage), byParty);

			manifest.sailBack = (int)Mathf.Max(manifest.sailBack - damage, 0);
		}
		
		// Adds in sail units: 10 damage, maximum 100, 4 sails gives +0.4.
		float dp = damage/ShipData.GetSail(manifest);
		dp *= sailsCount[back];
		sailDamage[back] += dp;

		netSetHP = true;
		netHitByParty = byParty;
	}

	/// <summary>
	/// Raises the sector, capped at the maximum, then hands the requested amount in sail units to
	/// that sector's Sail objects in order, each returning what it did not use, until none remains.
	/// </summary>
	public virtual void RepairSail (bool back, float val)
	{
		if(back)
			manifest.sailBack = (int)Mathf.Min(manifest.sailBack + val, Mathf.Max(1.0f, (float)ShipData.GetSail(manifest)));
		else
			manifest.sail = (int)Mathf.Min(manifest.sail + val, Mathf.Max(1.0f, (float)ShipData.GetSail(manifest)));

		val /= ShipData.GetSail(manifest);
		if(back)
			val *= sailsCount[1];
		else
			val *= sailsCount[0];
	
		Component[] sails = gameObject.GetComponentsInChildren(typeof(Sail));
		for(int i=0; i<sails.Length && val > 0; i++)
		{
			if( ((Sail)sails[i]).IsBack() == back)
				val = ((Sail)sails[i]).RepairSail(val);
		}

		netSetHP = true;
		netHitByParty = eParty.num;
	}

	/// <summary>
	/// The side comes from hitPos; damage times 1.1 minus that side's hull condition, so an intact
	/// side lets 10% through and a half-broken one 60%.
	/// </summary>
	public virtual void HitCrew (float damage, eParty byParty)
	{
		float f = Vector3.Dot(transform.right, CannonBall.hitPos-transform.position);
		bool right = f > 0;
		
		damage *= 1.1f - HullCondition(right);
		
		HitCrewDirect(damage, byParty);
	}

	/// <summary>
	/// Applies rounded crew damage and handles surrender when crew falls to the type's minimum.
	/// </summary>
	public virtual void HitCrewDirect (float damage, eParty byParty)
	{
		if(immune)
			return;

		damage = ProcessDamage(damage);

		// Scream only for at least 1 damage on a crewed ship, 0.5 s after the last sound on any
		// ship and within 200 units of the camera (squared 40000).
		if(damage > 0.99f && CrewCondition() > 0 && !(soundTime+0.5f >= Time.time) )
		{
			if( (CameraMovement.t.position - transform.position).sqrMagnitude < 40000)
			{
				soundTime = Time.time;
				Destroy(
					Instantiate(screams, transform.position, Quaternion.identity)
					, 2);
			}
		}

		if(!isMultiplayer && party != Player.party)
			Player.missionDamage += (int)Mathf.Min(manifest.crew, damage);

		if(MultiplayerGame.instance)
			MultiplayerGame.instance.AddReceivedCrewDamage(party, Mathf.Min(manifest.crew, damage), byParty);

		manifest.crew = (int)Mathf.Max(manifest.crew - damage, 0);
		
		netSetHP = true;
		netHitByParty = byParty;

		// Player ships leave the player's fleet first; other non-surrendered crews then drop to
		// 0-10% of what is left. Pirates outside the open world and smugglers burn and sink;
		// everyone else hauls down to whiteFlag and stops.
		if(manifest.crew <= ShipData.GetMinCrew( manifest.typeID ) )
		{
			if(Party.IsPlayer(party))
			{
				partyBeforeWhiteFlag = party;
				RemovePlayerShip();
				party = eParty.whiteFlag;
			}

			if(party != eParty.whiteFlag)
				manifest.crew = (int)(manifest.crew*Random.Range(0f, 0.1f));

			if(Party.IsPirate(party))
				Player.pirateFlags.AddFlag( (int)(party) );

			if( (Party.IsPirate(party) && !Player.openWorld) || party == eParty.smugglers)
			{
				//podpalenie deski jako efekt zatonięcia nie dla otwartego świata
				if(!fireOnWater)
					fireOnWater = (GameObject)Resources.Load("FireOnWater");
				if(fireOnWater)
				{
					GameObject fireObject = (GameObject) Instantiate(fireOnWater, transform.position, Quaternion.identity);
					fireObject.SetActive(true);
				}
				// 10000 hull damage with no attacking party, enough to empty any hull side that
				// stays under it.
				HitHull(10000, eParty.num);//the ship is burning and sinks
			}
			else
			{
				if(party != eParty.whiteFlag)
				{
					partyBeforeWhiteFlag = party;
					party = eParty.whiteFlag;
				}
				Stop();
			}
		}
	}
	
	public virtual void RepairCrew (float val)
	{
		manifest.crew = (int)Mathf.Min(manifest.crew + val, ShipData.GetCrew( manifest ));
		
		netSetHP = true;
		netHitByParty = eParty.num;
	}

	/// <summary>
	/// Marks the manifest inactive and drops it from the player's list, except the case its comment
	/// names, which only gets area 0; then the ship turns whiteFlag and the ship list is refreshed.
	/// </summary>
	public virtual void RemovePlayerShip()
	{
		manifest.activeShip = false;
		if(manifest.typeID % 100 / 10 == 8 && Party.IsPlayer(party))
			manifest.area = 0;//exception - player as merchant
		else
			Player.RemoveManifest(manifest);

		SetParty(eParty.whiteFlag);
		ShipControl.UpdateShips();
	}

	/// <summary>
	/// Random rounding that keeps the mean: 2.3 becomes 3 with 30% chance, otherwise 2.
	/// </summary>
	public virtual float ProcessDamage (float dam)
	{
		int d = (int)dam;
		dam -= d;
		if(Random.Range(0, 1.0f) < dam)
			dam = 1;
		else
			dam = 0;
		return dam + d;
	}
	
	/// <summary>
	/// Damage goes to the right or left hull by the impact side. Within about 26 degrees of the bow
	/// or stern the cannon check uses the front or back battery instead, with a 7% chance in single
	/// player.
	/// </summary>
	public virtual void HitHull (float damage, eParty byParty)
	{
		if(immune)
			return;

		//wylaczony dmg dla manewrowania
		if(party == eParty.player && !IngameUI.IsVisible())
			return;

		damage = ProcessDamage(damage);
		
		int side = Random.Range(0, 1);
		Vector3 toHit = (CannonBall.hitPos-transform.position).normalized;
		float forwardDot = Vector3.Dot(transform.forward, toHit);
		float rightDot = Vector3.Dot(transform.right, toHit);
		
		if(forwardDot > 0.9f)
			side = 2;
		else if(forwardDot < -0.9f)
			side = 3;

		else if(rightDot > 0)
			side = 0;
		else
			side = 1;		

		if(!isMultiplayer && battery[side] && Random.Range(0, 100) < 7)
				HitBatteryCannons(side, byParty);
		
		if(rightDot > 0)
		{
			if(!isMultiplayer && party != Player.party)
				Player.missionDamage += (int)Mathf.Min(manifest.hull, damage);

			if(MultiplayerGame.instance)
				MultiplayerGame.instance.AddReceivedHullDamage(party, Mathf.Min(manifest.hull, damage), byParty);

			manifest.hull = (int)Mathf.Max(manifest.hull - damage, 0);
		}
		else
		{
			if(!isMultiplayer && party != Player.party)
				Player.missionDamage += (int)Mathf.Min(manifest.hullLeft, damage);

			if(MultiplayerGame.instance)
				MultiplayerGame.instance.AddReceivedHullDamage(party, Mathf.Min(manifest.hullLeft, damage), byParty);

			manifest.hullLeft = (int)Mathf.Max(manifest.hullLeft - damage, 0);
		}

		netSetHP = true;
		netHitByParty = byParty;

		UpdateHullTexture();
		
		// On death player ships leave the fleet, pirates add a flag, and cargo-type ships vanish
		// at once while others sink.
		if(!IsAlive())
		{
			if(Party.IsPlayer(party))
				RemovePlayerShip();

			if(Party.IsPirate(party))
				Player.pirateFlags.AddFlag( (int)(party) );


			if(ShipData.IsCargo(manifest.typeID))
				Remove();
			else
				StartCoroutine(Sink());
		}
	}

	public virtual void OnDestroy()
	{
		ShipsManager.Remove(this);
		if(MultiplayerGame.instance)
			MultiplayerGame.instance.OnDestroyedShip(this);
	}

	public virtual void Remove()
	{
		if(gameObject)
			Destroy(gameObject);
	}

	/// <summary>
	/// left picks hullLeft; the result is capped at the maximum and the shader tint refreshed.
	/// </summary>
	public virtual void RepairHull (bool left, float val)
	{
		if(left)
			manifest.hullLeft = (int)Mathf.Min(manifest.hullLeft + val, ShipData.GetHull( manifest ));
		else
			manifest.hull = (int)Mathf.Min(manifest.hull + val, ShipData.GetHull( manifest ));

		UpdateHullTexture();
		
		netSetHP = true;
		netHitByParty = eParty.num;
	}

	public virtual void UpdateHullTexture()
	{
		if(hullForDestruction)
		{
			hullForDestruction.material.SetFloat("_HP", HullCondition(true));
		}
		if(hullForDestructionLeft)
		{
			hullForDestructionLeft.material.SetFloat("_HP", HullCondition(false));
		}
	}

	/// <summary>
	/// Single player only; after the battery is hit its surviving cannon count is written back to
	/// the manifest.
	/// </summary>
	public virtual void HitBatteryCannons(int b, eParty byParty)
	{
		if(!isMultiplayer)
		{
			if(b < battery.Length)
			{
				battery[b].Hit();
				manifest.SetGuns(b, GetGunsCount(b));
			}
		}
	}

	private int lastRepairStartCannon = 0;

	/// <summary>
	/// Round-robin: each pass heals at most one cannon per battery, so 3 repairs over two damaged
	/// batteries go A, B, A. Stops when val runs out or a pass heals nothing.
	/// </summary>
	public virtual void RepairCannons(int val)
	{
		while(val > 0)
		{
			bool finishedOneRepair = false;
			for(int i=0; i<battery.Length && val > 0; i++)
				if(manifest.HasBattery((batteryDirection)i) && battery[i] && battery[i].HasDamagedCannons())
					if(battery[i].HealCannon())
					{
						val --;
						finishedOneRepair = true;
					}

			if(!finishedOneRepair)
			{
				break;
			}
		}
		for(int i=0; i<4; i++)
			manifest.SetGuns(i, GetGunsCount(i));
		netSetHP = true;
		netHitByParty = eParty.num;
	}

	/// <summary>
	/// Heals every cannon in one battery, then writes all four counts back to the manifest.
	/// </summary>
	public virtual void ActivateBattery(int i)
	{
		if(battery[i])
			battery[i].HealAllCannons();
		for(int j=0; j<4; j++)
		{
			manifest.SetGuns(j, GetGunsCount(j));
		}
	}

	/// <summary>
	/// The sinking flag makes repeated deaths start this once. Rolls toward -1 when the right hull
	/// is empty and frees Y so Update can lower the ship; floating cargo appears only outside
	/// multiplayer.
	/// </summary>
	public virtual IEnumerator Sink ()
	{
		if(sinking)
			yield break;

		ShipsManager.Remove(this);

		sinking = true;
		
		if(shadow)
			Destroy(shadow);
		
		if(manifest.hull < 1)
			sinkingRotation = -1;
		else
			sinkingRotation = 1;
		
		rigidbody.constraints = RigidbodyConstraints.FreezeRotation;
		
		gameObject.SendMessage("SetBehaviour", eAI.stay);
		
		// Effect placed three seconds of travel ahead and three units to the side, at y 0.5.
		Vector3 pos = transform.position + transform.forward*currentSpeed*3 - transform.right*3*sinkingRotation;
		pos.y = 0.5f;
		Destroy(Instantiate(sinkingFX, pos, transform.rotation), 30);

		if(!MultiplayerGame.instance)
			StartCoroutine(CreateCargo(transform.position + transform.forward*5 + transform.right * 2 * sinkingRotation, 6.0f));

		yield return new WaitForSeconds(1);
	}

	public virtual bool IsAlive()
	{
		// Either hull side at zero counts as dead.
		return manifest.hull > 0 && manifest.hullLeft > 0;
	}

	public virtual float GetRamMul()
	{
		float mul = ShipData.GetRamDamage(manifest.typeID);
		if(manifest.upgrade.Has(18))
			return mul*3;
		return mul;
	}

	/// <summary>
	/// Only the first contact is read because the loop always breaks. Damage is min(v - 1, 5) times
	/// the other ship's ram multiplier: v 4 and multiplier 2 give 6. The shared soundTime also
	/// limits collision damage to one event every 7 seconds for all ships.
	/// </summary>
	public virtual void OnCollisionEnter (Collision collision)
	{
		foreach (ContactPoint contact in collision.contacts)
		{
			if(contact.thisCollider.gameObject.tag == "ColHull") 
			if(contact.otherCollider.gameObject.tag == "ColHull" || contact.otherCollider.gameObject.tag == "ColBow")
			{
				float velocity = collision.relativeVelocity.magnitude;
				if(velocity > 2 && IsAlive())
				if(!(soundTime+7 >= Time.time))
				{
					velocity = Mathf.Min(velocity-1, 5);
					soundTime = Time.time;
					if(MUI_data.Get(eCheck.cannonSounds))
					{
						audio.volume = MUI_data.GetFloat(eSlider.volSound);
						audio.Play();
					}
					CannonBall.hitPos = contact.point;
					float mul = 1;

					Ship_Collision shipC = (Ship_Collision) contact.otherCollider.gameObject.GetComponent(typeof(Ship_Collision) );
					if(shipC)
						mul = shipC.GetShip().GetRamMul();
					eParty byParty = party;
					if(shipC)
						byParty = shipC.GetShip().party;
					
					// The local player's ship takes collision damage only in multiplayer.
					if(party != eParty.player || MultiplayerGame.instance)
						Hit(velocity*mul, hpType.hull, byParty);
				}
			}
			break;
		}
	}

	public virtual bool CanFire (batteryDirection direction)
	{
		return battery[(int)direction] ? battery[(int)direction].Ready() : false;
	}

	public virtual void Fire(batteryDirection direction)
	{
		if(battery[(int)direction])
		{
			if(battery[(int)direction].Ready())
			{
				// Network fields are recorded before battery.Fire, which returns the indices of
				// the cannons that shot.
				netFire = true;
				netFireDir = (int)direction;
				netAmmo = (int)battery[(int)direction].GetAmmo();
				netDouble = battery[(int)direction].IsDouble();
				netFireCannons = battery[(int)direction].Fire();
				
				if(MultiplayerGame.instance)
					MultiplayerGame.instance.OnShipShoot(this);
			}
		}
	}

	public virtual void FireAndChange(batteryDirection direction)
	{
		if(battery[(int)direction])
		{
			if(battery[(int)direction].Ready())
			{
				netFire = true;
				netFireDir = (int)direction;
				netAmmo = (int)battery[(int)direction].GetAmmo();
				netDouble = battery[(int)direction].IsDouble();
				netFireCannons = battery[(int)direction].Fire();

				// Half the time the battery switches to its next ammo after firing.
				if(Random.Range(0, 100) < 50)
					battery[(int)direction].NextAmmo();

				if(MultiplayerGame.instance)
					MultiplayerGame.instance.OnShipShoot(this);
			}
		}
	}

	public virtual void UnloadAllAmmo ()
	{
		for(int i=0; i<4; i++)
		{
			if(battery[i])
				battery[i].Unload();
		}
	}

	public virtual CannonBattery GetBattery (batteryDirection direction)
	{
		return battery != null ? battery[(int)direction] : null;
	}

	public virtual CannonBattery GetActiveBattery (batteryDirection direction)
	{
		return battery != null ? battery[(int)direction].GetExistingCannons() >= 1 ? battery[(int)direction] : null : null;
	}

	public virtual int BarrelsCount ()
	{
		return manifest.hold.GetCount(eCargo.barrelTrap);
	}

	/// <summary>
	/// Spends one trap barrel; player ships with player upgrade 2 drop the extra prefab. The static
	/// BarrelTrap.fireParty is set before the barrel is created.
	/// </summary>
	public virtual void ThrowBarrel ()
	{
		if(BarrelsCount() < 1)
			return;

		manifest.hold.Add(eCargo.barrelTrap, -1);

		bool prefabExtra = false;

		BarrelTrap.fireParty = party;
		GameObject barr;
		if(party == eParty.player && Player.upgrade.Has(2))
		{
			barr = (GameObject)Instantiate(BarrelTrap.PrefabExtra(), barrelPos.position, barrelPos.rotation);
			prefabExtra = true;
		}
		else
		{
			barr = (GameObject)Instantiate(BarrelTrap.Prefab(), barrelPos.position, barrelPos.rotation);
		}

		if(MultiplayerGame.instance)
		{
			MultiplayerGame.instance.AddThrowBarrel(prefabExtra);

			// Barrel ids interleave players: 4 players, next id 7, party 2 gives 30, distinct
			// while party is below netPlayersNum.
			int multiplayerID = Party.netPlayersNum*Player.nextMultiplayerID + (int)(party);
			Player.nextMultiplayerID++;

			((BarrelTrap)(barr.GetComponent(typeof(BarrelTrap))) ).InitMultiplayer(false, multiplayerID);

			Vector3 posLocal = barrelPos.position;
			posLocal.x -= CameraMovement.worldOffset.x;
			posLocal.z -= CameraMovement.worldOffset.z;

			MultiplayerGame.instance.OnThrowBarrel(this, posLocal, barrelPos.rotation, multiplayerID, prefabExtra, false);
		}
		else
			Destroy(barr, 600);
	}

	public virtual void ThrowOil()
	{
		if(GetCargoCount((int)eCargo.oil) < 1)
			return;
		
		manifest.hold.Add(eCargo.oil, -1);
		
		BarrelTrap.fireParty = party;
		GameObject barr;
		
		barr = (GameObject)Instantiate(BarrelTrap.PrefabOil(), barrelPos.position, barrelPos.rotation);
		
		if(MultiplayerGame.instance)
		{
			MultiplayerGame.instance.AddThrowOil();
			
			int multiplayerID = Party.netPlayersNum*Player.nextMultiplayerID + (int)(party);
			Player.nextMultiplayerID++;
			
			((BarrelTrap)(barr.GetComponent(typeof(BarrelTrap))) ).InitMultiplayer(false, multiplayerID);
			
			Vector3 posLocal = barrelPos.position;
			posLocal.x -= CameraMovement.worldOffset.x;
			posLocal.z -= CameraMovement.worldOffset.z;
			
			MultiplayerGame.instance.OnThrowBarrel(this, posLocal, barrelPos.rotation, multiplayerID, false, true);
		}
	}
	
	/// <summary>
	/// Rebuilds a barrel thrown on another machine; cargo is spent only if available so local
	/// counts cannot go negative.
	/// </summary>
	public virtual void OnRemoteThrowBarrel(Vector3 posRelative, Quaternion rot, int barrelMultiplayerID, bool prefabExtra, bool oil)
	{
		Vector3 pos = posRelative;
		pos.x += CameraMovement.worldOffset.x;
		pos.z += CameraMovement.worldOffset.z;
		
		GameObject barr = null;
		
		BarrelTrap.fireParty = party;
		
		if(oil)
		{
			if(GetCargoCount((int)eCargo.oil) >= 1)
				manifest.hold.Add(eCargo.oil, -1);

			barr = (GameObject)Instantiate(BarrelTrap.PrefabOil(), pos, rot);
		}
		else
		{
			if(BarrelsCount() >= 1)
				manifest.hold.Add(eCargo.barrelTrap, -1);

			barr = (GameObject)Instantiate(prefabExtra ? BarrelTrap.PrefabExtra() : BarrelTrap.Prefab(), pos, rot);
		}

		((BarrelTrap)(barr.GetComponent(typeof(BarrelTrap))) ).InitMultiplayer(true, barrelMultiplayerID);
	}

	private bool usesRum;

	public virtual bool UsesRum ()
	{
		return usesRum;
	}

	/// <summary>
	/// Rum is used once; the flag stays set and gives 1.21x wind force.
	/// </summary>
	public virtual void UseRum ()
	{
		if(usesRum || GetCargoCount((int)eCargo.rum) < 1)
			return;

		manifest.hold.Add(eCargo.rum, -1);

		usesRum = true;

		if(MultiplayerGame.instance)
			MultiplayerGame.instance.OnUsesRum(this);
	}

	public virtual void OnRemoteUsesRum()
	{
		if(usesRum)
			return;

		if(GetCargoCount((int)eCargo.rum) >= 1)
			manifest.hold.Add(eCargo.rum, -1);

		usesRum = true;
	}

	/// <summary>
	/// Casts a radius-4 sphere down from y 300 and steps 5 units along x until nothing is hit, then
	/// returns the point at sea level.
	/// </summary>
	public virtual Vector3 FindFreePointForCargo (Vector3 pos)
	{
		RaycastHit hit = new RaycastHit();
		pos.y = 300;
		while(Physics.SphereCast(pos, 4, -Vector3.up, out hit, 296) )
			pos.x += 5;
		pos.y = 0;
		return pos;
	}

	//sinking
	public virtual IEnumerator CreateCargo(Vector3 pos, float delay)
	{
		if(dontCreateCargo)
			yield break;
		
		if(ShipData.IsCargo(manifest.typeID) )
			yield break;
		
		// Half the hold, capped at 1000, read before the delay.
		int  holdSize = Mathf.Min( manifest.hold.GetSize()/2, 1000);
		
		// Stored relative to the world offset during the wait so a shifted offset still puts the
		// cargo in the same place.
		pos-=CameraMovement.worldOffset;
		
		yield return new WaitForSeconds(delay);
		
		pos+=CameraMovement.worldOffset;
		pos = FindFreePointForCargo(pos);
		pos.y = 0;
		
		Manifest m = new Manifest();
		// The floating cargo is itself a cargo-type ship, whiteFlag and stationary, so the IsCargo
		// check above stops it spawning more; it lasts 60 s in storms and 300 s otherwise.
		m.Init(eManifest.ship, ShipData.GetIDByType(eShipType.cargo) );
		
		m.SpawnShip(pos, Random.Range(0f, 360));
		
		m.ship.SetParty(eParty.whiteFlag);
		m.ship.gameObject.SendMessage("SetBehaviour", eAI.stay );
		
		m.hold.Init(holdSize);
		m.hold.FillFloatingCargo();
		m.hold.ExpandBy(8000);
		
		int cargoTime;
		if(Weather.storm)
			cargoTime = 60;
		else
			cargoTime = 300;
		
		Destroy(m.ship.gameObject, cargoTime);
	}

	/// <summary>
	/// A negative value means double shot with ammo type 0; at least one round of the type must be
	/// in the hold before every battery switches.
	/// </summary>
	public virtual void SetAmmoAll(int ammo)
	{
		bool dbl = false;
		if(ammo < 0)
		{
			dbl = true;
			ammo = 0;
		}

		if(manifest.hold.GetCount((eCargo)ammo) < 1)
			return;

		for(int i=0; i<4; i++)
			if(battery[i])
		{
			battery[i].SetAmmo((eCargo)ammo);
			battery[i].SetDouble(dbl);
		}
	}

	public virtual void SetAmmo(int dir, int ammo)
	{
		if(battery[dir])
			battery[dir].SetAmmo((eCargo)ammo);
	}
	public virtual void SetDouble(int dir, bool val)
	{
		if(battery[dir])
		{
			battery[dir].SetDouble(val);
		}
	}

	private bool isMultiplayer; ///< ship is controlled by the multiplayer system rather then by the AI or by the local player
	private float packedSendTime = 0; ///< time until the next position packet data is sent
	private float packetSendFrequency = 0.3f; ///< period of sending network packets
	private bool isClient; ///< true if the ship is controlled by a client (controlled remotely by the master); is set only if isMultiplayer == true
	private bool isAiMultiplayer; ///< true if the ship is controlled by the AI running on the master; is set only if isMultiplayer == true

	public virtual void InitMultiplayer(bool client, bool ai)
	{
		isMultiplayer = true;
		isClient = client;
		isAiMultiplayer = ai;
	}

	public virtual void OnRemoteDestroy()
	{
		ShipsManager.Remove(this);
		Destroy(gameObject);
	}

	/// <summary>
	/// Ships this machine now owns stop following network data.
	/// </summary>
	public virtual void OnMultiplayerHostMigrated()
	{
		if(updateFromNet && !IsMultiplayerClient())
			updateFromNet = false;
	}

	/// <summary>
	/// False outside multiplayer; AI ships are remote unless this machine is the server, other
	/// ships when isClient is set.
	/// </summary>
	public virtual bool IsMultiplayerClient()
	{
		return isMultiplayer && ( (isAiMultiplayer && !MultiplayerGame.instance.IsServer())
				|| (!isAiMultiplayer && isClient));
	}

	/// <summary>
	/// The first call picks a random delay within one period so ships do not all send together;
	/// until due it returns an empty string.
	/// </summary>
	public virtual string GetPacketPosition()
	{
		if(packedSendTime == 0)
			packedSendTime = Time.time + Random.Range(0.0f, MultiplayerConfig.positionPacketSendFrequency);
		if(packedSendTime <= Time.time)
		{
			packedSendTime = Time.time + MultiplayerConfig.positionPacketSendFrequency;

			// Values are sent times 100 and truncated, without world offset: x 12.345 becomes
			// 1234.
			int xx = (int)((transform.position.x-CameraMovement.worldOffset.x)*100);
			int zz = (int)((transform.position.z-CameraMovement.worldOffset.z)*100);
			int angle = (int)((transform.eulerAngles.y)*100);
			int speed = (int)((currentSpeed)*100);
			int sailf = (int)(sailState);
			
			string res = string.Empty+multiplayerID+","+xx+","+zz+","+angle+","+speed+","+sailf;
			return res;
		}
		else
			return string.Empty;
	}
	
	/// <summary>
	/// Fields 0-6 are id, direction, ammo, fired, cannon bits, double and mortar; when HP changed,
	/// six more follow (crew, hull, hullLeft, sail, sailBack, attacker), giving the 13
	/// SetPacketEvents looks for. Returns empty when nothing is pending.
	/// </summary>
	public virtual string GetPacketEvents()
	{
		string res = string.Empty;
		
		if(netFire || netFireMortar || netSetHP)
		{
			res = string.Empty+multiplayerID;
			res += ","+netFireDir+","+netAmmo;
			if(netFire)
				res += ",1";
			else
				res += ",0";

			if(netFire && netFireCannons != null)
				res += ","+GetNetFireCannonsBits(netFireCannons);
			else
				res += ",0";

			if(netDouble)
				res += ",1";
			else
				res += ",0";

			if(netFireMortar)
				res += ",1";
			else
				res += ",0";
			
			netFireMortar = false;
			netFire = false;
			netAmmo = -1;
		}
		
		if(netSetHP)
		{
			netSetHP = false;

			res += ","+manifest.crew+
				","+manifest.hull+
					","+manifest.hullLeft+
					","+manifest.sail+
					","+manifest.sailBack+
					","+(int)netHitByParty;

			netHitByParty = eParty.num;
		}
		
		return res;
	}

	/// <summary>
	/// Indices must be ascending. They pack into 32-bit words written as decimals and joined by
	/// spaces, since commas split the packet: [0, 3, 33] gives 9 2; 70 alone gives 0 0 64; an empty
	/// list gives 0.
	/// </summary>
	public static string GetNetFireCannonsBits(List<int> cannonsIdx)
	{
		string cannonsBits = string.Empty;
		int bits_i = 0;
		uint bits = 0;
		uint mask = 1;

		for(int i = 0; i < cannonsIdx.Count; i++)
		{
			if(i > 0 && cannonsIdx[i] <= cannonsIdx[i-1])
				Debug.LogError("cannonsIdx powinny być posortowane");

			while(cannonsIdx[i]/32 > bits_i)
			{
				if(cannonsBits.Length > 0)
					cannonsBits += " ";
				cannonsBits += bits.ToString();
				bits_i++;
				bits = 0;
			}

			bits |= mask << (cannonsIdx[i]%32);
		}

		if(bits != 0)
		{
			if(cannonsBits.Length > 0)
				cannonsBits += " ";
			cannonsBits += bits.ToString();
		}

		if(cannonsBits.Length == 0)
			cannonsBits += "0";

		return cannonsBits;
	}

	/// <summary>
	/// Inverse of GetNetFireCannonsBits: bit j of word i stands for cannon i * 32 + j, so 0 decodes
	/// to an empty list.
	/// </summary>
	public static List<int> GetNetFireCannons(string bitsStr)
	{
		List<int> cannonsIdx = new List<int>();
		string[] bitsList = bitsStr.Split(' ');
		uint mask = 1;

		for(int i = 0; i < bitsList.Length; i++)
		{
			uint bits = uint.Parse(bitsList[i]);
			for(int j = 0; j < 32; j++)
				if((bits & (mask << j)) != 0)
					cannonsIdx.Add(i*32 + j);
		}

		return cannonsIdx;
	}

	/// <summary>
	/// Index 0 is the id; the rest match GetPacketPosition's fields, divided back by 100. Dead
	/// ships ignore updates, and ships this machine controls log and ignore them.
	/// </summary>
	public virtual void SetPacketPosition (string[] s)
	{
		if(!IsAlive())
			return;

		if(!IsMultiplayerClient())
		{
			Debug.LogError("SetPacketPosition na statku lokalnym");
			return;
		}

		updateFromNet = true;

		posFromNet = transform.position;
		posFromNet.x = int.Parse(s[1])*0.01f;
		posFromNet.z = int.Parse(s[2])*0.01f;
		
		angleFromNet = int.Parse(s[3])*0.01f;

		currentSpeed = int.Parse(s[4])*0.01f;

		sailState = (eSailState) int.Parse(s[5]);

		//make sure the current speed visible to the UI matches the one of remote client's ship
		rigidbody.velocity = transform.forward * currentSpeed;
	}

	/// <summary>
	/// The battery shoots only when the fired flag is set and the direction is a valid slot; HP is
	/// overwritten as a whole when the packet carries the HP section, and a ship left dead sinks.
	/// </summary>
	public virtual void SetPacketEvents (string[] s)
	{
		if(!IsAlive())
			return;

		int dir = int.Parse(s[1]);
		int netAmmo = int.Parse(s[2]);
		int fired = int.Parse(s[3]);

		//decode the bitset used to transmit the list of cannons that shot
		List<int> netFireCannons = GetNetFireCannons(s[4]);

		int dbl = int.Parse(s[5]);
		int mort = int.Parse(s[6]);

		if(battery != null && dir >= 0 && dir < battery.Length && battery[dir])
			if(fired > 0)
			battery[dir].NetFire(netFireCannons, netAmmo, dbl > 0);
		if(mort != 0 && mortar)
		{
			if(manifest.hold.GetCount(eCargo.explball) > 0)
				manifest.hold.Add(eCargo.explball, -1);
			mortar.NetFire();
		}

		if(s.Length >= 13)
		{
		manifest.crew = int.Parse(s[7]);
		manifest.hull = int.Parse(s[8]);
		manifest.hullLeft = int.Parse(s[9]);
		manifest.sail = int.Parse(s[10]);
		manifest.sailBack = int.Parse(s[11]);
		
		int hitByParty = int.Parse(s[12]);

		if(hitByParty != (int)eParty.num)
		{
			if(MultiplayerGame.instance)
				MultiplayerGame.instance.OnShipHit(party, (eParty) hitByParty);
		}
		
		UpdateHullTexture();
		
		if(!IsAlive())
			StartCoroutine(Sink());
		}
	}

	private GameObject firePrefab;
	private float fire = 0;

	public virtual void SetFire ()
	{
		fire = 30;
	}

	/// <summary>
	/// Spawn transform for barrels and oil; its renderer is hidden in Awake.
	/// </summary>
	public Transform barrelPos;

	/// <summary>
	/// When set, CreateCargo spawns nothing.
	/// </summary>
	public bool dontCreateCargo;
}

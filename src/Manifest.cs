/*
 * Holds one owned ship or building, either built fresh by Init or rebuilt from a comma-separated
 * save line by LoadFromString. A ship record carries crew, paired hull and sail values, four
 * battery gun counts, colors, upgrades and a cargo hold. A building carries level, day and slot,
 * and only a Warehouse gets a hold. GetSaveString writes fields in exactly the order the load
 * methods read them back, so both sides must change together. Once SpawnShip links a live Ship,
 * later upgrade and color changes are forwarded to it. Prices also read global Player and Map
 * state.
 */
using UnityEngine;
using System;

[System.Serializable]
public class Manifest
{
	public string myName = "name";
	public bool activeShip;
	public int area;
	public int uid;
	public eManifest type;
	//available for ship only
	public int crew = -1;
	public int sail = -1;
	public int sailBack = -1;
	public int hull = -1;
	public int hullLeft = -1;
	
	/// <summary>
	/// Gun count per battery index 0–3; index 2 is the front battery and 3 the back one. It stays
	/// null until Init or LoadFromStringShip sets it for a ship.
	/// </summary>
	private int[] guns = null;
	
	public int typeID;
	public int color = 1;
	
	/// <summary>
	/// Null means no custom colors, and the save line then writes "cc0".
	/// </summary>
	public Color[] customColors = null;
	
	public CargoHold hold;
	
	public int multiplayerID = -1;
	
	public Upgrade upgrade;
	
	/// <summary>
	/// Building fields, used only by the building save format.
	/// </summary>
	public int b_day;
	public int b_level = 1;
	public int b_slot;
	
	/// <summary>
	/// Set by SpawnShip; the methods below test it before forwarding changes.
	/// </summary>
	public Ship ship = null;
	
	//AI
	public eAI aiType = eAI.stay;
	
	public bool isShipBook;
	
	public virtual bool IsShip() {
		return type == eManifest.ship;
	}
	
	public virtual void RestoreBuildingName() {
		if(type == eManifest.building) {
			myName = BData.GetName( (eBuilding)typeID );
		}
	}
	
	public virtual int PortFee() {
		return ShipData.GetPortFee(typeID);
	}
	
	/// <summary>
	/// Must run before the gun, hold or price methods on a new record.
	/// </summary>
	public virtual void Init(eManifest t, int tID)
	{
		
		type = t;
		typeID = tID;
		
		upgrade = new Upgrade();
		upgrade.Init();
		
		area = Player.area;
		
		if(type == eManifest.building) {
			RestoreBuildingName();
			
			if(typeID == (int)eBuilding.Warehouse) {
				hold = new CargoHold();
				hold.Init(4);
			}
			
		}else {
			
			CrewManager.Reset();
		
			// Millisecond-scale id from game time plus a random fraction, e.g. (12.3 + 0.45) *
			// 1000 = 12750.
			uid = (int)((Time.time + UnityEngine.Random.Range(0f,1f)) * 1000); 
			hull = ShipData.GetHull (this);
			hullLeft = hull;
			sail = ShipData.GetSail (this);
			sailBack = sail;
			crew = ShipData.GetCrew (this);
			
			ShipDataElement data = ShipData.Get(typeID);
			
			guns = new int[4];
			for(int i = 0; i < 4; ++i) guns[i] = data.GetGuns(i);
			
			
			// Front and back batteries are armed only if the type ships with their upgrade;
			// otherwise their guns are zeroed to match HasBattery.
			if(data.HasUpgrade(eUpgrade.cannonFront)) upgrade.Add((int)eUpgrade.cannonFront);
			else guns[2] = 0;
			if(data.HasUpgrade(eUpgrade.cannonBack)) upgrade.Add((int)eUpgrade.cannonBack);
			else guns[3] = 0;
			
			// Walks the enum from hp1 up to but excluding num, so it depends on the enum's
			// ordering.
			for(eUpgrade e = eUpgrade.hp1; e < eUpgrade.num; e++) if(data.HasUpgrade(e)) upgrade.Add( (int)e );
			
			myName = NameGenerator.Get ();
			hold = new CargoHold ();
			hold.Init (ShipData.GetCargoSize (this));
			hold.SetGuns( guns[0] + guns[1] + guns[2] + guns[3] );
			if (ShipData.IsCargo (typeID)) hold.FillFloatingCargo ();
			else hold.FillMilitary ();
			// The integer Range excludes its maximum, giving a color from 6 to 11.
			color = UnityEngine.Random.Range(6,12);
		}
		
		area = Player.area;
		
	}
	
	public virtual float GetUpgradePriceMul() {
		return ShipData.GetUpgradePriceMul(typeID);
	}
	
	private int GetFlatSellPrice() {
		// Example: hull 100, hullLeft 80, sail 50, sailBack 50 and 10 guns give 280 + 25 = 305.
		return (int)(hull + hullLeft + sail + sailBack + GetTotalGunsCount() * 2.5f);
	}
	
	/// <summary>
	/// Flat price times a level multiplier (2 at level 1 down to 1 from level 7), times 1.2 with
	/// player upgrade 13, times 0.3 + 0.2 × location size. Level 3 and size 2 give 1.7 × 0.7 =
	/// 1.19, so 305 becomes 362.
	/// </summary>
	public virtual int GetSellPrice() {
		float lvlMul = 1;
		int lvl = Player.GetLevel();
		if(lvl == 1) lvlMul = 2;
		else if(lvl == 2) lvlMul = 1.9f;
		else if(lvl == 3) lvlMul = 1.7f;
		else if(lvl == 4) lvlMul = 1.5f;
		else if(lvl == 5) lvlMul = 1.3f;
		else if(lvl == 6) lvlMul = 1.1f;
		else lvlMul = 1.0f;
		
		if(Player.upgrade.Has(13)) lvlMul *= 1.2f;
		
		Location l = Map.GetLocation(Player.area);
		if(l) {
			lvlMul *= 0.3f + 0.2f * (int)l.size;
		}
				
		return (int)(GetFlatSellPrice() * lvlMul);
	}
	
	public virtual int GetBuyPrice() {
		// Needs a hold. Example: flat 305 with a 1000-unit military hold gives 305 × 5 + 100 =
		// 1625.
		if(!ShipData.IsMilitary(typeID)) return GetFlatSellPrice() * 3 + hold.GetSize()/10;
		else return GetFlatSellPrice() * 5 + hold.GetSize()/10;
	}
	
	public virtual bool In(int a) {
		return a == area;
	}
	
	public virtual void AddRandomUpgrades() {
		// Range(0, 100) yields 0–99, so each roll succeeds 30 or 20 times in 100, independently.
		if(UnityEngine.Random.Range(0, 100) < 30) upgrade.Add((int)eUpgrade.stay_Sail);
		if(UnityEngine.Random.Range(0, 100) < 30) upgrade.Add((int)eUpgrade.yard_Sail);
		if(UnityEngine.Random.Range(0, 100) < 20) upgrade.Add((int)eUpgrade.cannonFront);
		if(UnityEngine.Random.Range(0, 100) < 20) upgrade.Add((int)eUpgrade.cannonBack);
	}
	
	public virtual void SpawnShip(Vector3 pos, float heading) {
		if(type == eManifest.building) return;
		ship = ShipsManager.SpawnShip (typeID, pos, heading);
		ship.AddManifest (this);
		ship.SetColor (color);
		ship.SetCustomColors(customColors);
	}
	
	public virtual void SetCustomColors(Color[] colors) {
		customColors = colors;
		if(ship) ship.SetCustomColors(customColors);
	}
	
	public virtual bool Equal(int a) {
		return area == a;
	}
	
	public virtual void SetGuns(int b, int i) {
		guns[b] = i;
	}
	
	public virtual int GetGunsCount(int i) {
		return guns[i];
	}
	
	public virtual int GetTotalGunsCount() {
		return guns[0] + guns[1] + guns[2] + guns[3];
	}

	
	
	////SAVE MANIFEST & SHIPS
	public virtual string GetSaveString() {
		// The "s" or "b" prefix is what LoadFromString dispatches on.
		return IsShip() ? GetSaveStringShip() : GetSaveStringBuilding();
	}
	
	public virtual string GetSaveStringBuilding() {
		string str = "b,";
		
		// Order area, typeID, level, day, slot matches indices 1–5 read by LoadFromStringBuilding;
		// the hold table follows from index 6.
		str = str + "" + area + ",";
		str = str + "" + typeID + ",";
		str = str + "" + b_level + ",";
		str = str + "" + b_day + ",";
		str = str + "" + b_slot + ",";
		
		if(hold != null) str = str + hold.GetSaveString();
		
		return str;
	}
	
	public virtual string GetSaveStringShip() {
		string str = "s,";
		
		if(activeShip) str = str + "1,";
		else str = str + "0,";
		str = str + "" + area + ",";
		
		//rescue things
		myName = myName.Replace (";"[0], " "[0]);
		myName = myName.Replace (","[0], " "[0]);
		
		//end rescue
		str = str + "" + myName + ",";
		str = str + "" + typeID + ",";
		str = str + "" + crew + ",";
		str = str + "" + sail + ",";
		str = str + "" + sailBack + ",";
		str = str + "" + hull + ",";
		str = str + "" + hullLeft + ",";
		
		str = str + "" + guns[0] + ",";
		str = str + "" + guns[1] + ",";
		str = str + "" + guns[2] + ",";
		str = str + "" + guns[3] + ",";
		str = str + "" + color + ",";
		
		//customColors
		if(customColors != null) {
			// Count token with a "cc" prefix, followed by one packed integer per color.
			str = str + "cc" + customColors.Length + ",";
			for(int i = 0; i < customColors.Length; i++) {
				str = str + "" + ColorToInt(customColors[i]) + ",";				
			}
		}else {
			str = str + "cc0,";
		}
		
		//uid
		str = str + "uid" + uid + ",";
		
		//upgrade
		str = str + upgrade.GetSaveString() + ",";
		//hold
		str = str + hold.GetSaveString();
		
		return str;

	}

	
	///LOAD MANIFEST & SHIPS
	public virtual void LoadFromString(string str) {
		
		// Reset before either branch so upgrades from an earlier state do not carry over.
		upgrade = new Upgrade ();
		upgrade.Init ();
		
		string[] s = str.Split(","[0]);
		
		// Any first field other than "b" is read as a ship.
		if(s[0] == "b") LoadFromStringBuilding(s);
		else LoadFromStringShip(s);
	}
	
	public virtual void LoadFromStringBuilding(string[] s) {
		type = eManifest.building;
		activeShip = false;
		area = int.Parse (s[1]);
		typeID = int.Parse (s[2]);
		b_level = int.Parse (s[3]);
		b_day = int.Parse (s[4]);
		b_slot = int.Parse (s[5]);
		if(typeID == (int)eBuilding.Warehouse) {
			hold = new CargoHold ();
			hold.LoadFromStringTable( s, 6);
			// Warehouse capacity follows level, e.g. level 2 gives 4000, whatever the saved table
			// held.
			hold.SetSize(b_level * 2000);
		}
		
		RestoreBuildingName();
	}
	
	public virtual void LoadFromStringShip(string[] s) {
		type = eManifest.ship;
		
		activeShip = int.Parse (s[1]) == 1;
		area = int.Parse (s[2]);
		myName = s[3];
		typeID = int.Parse (s[4]);
		crew = int.Parse (s[5]);
		sail = int.Parse (s[6]);
		sailBack = int.Parse (s[7]);
		hull = int.Parse (s[8]);
		hullLeft = int.Parse (s[9]);
		
		guns = new int[4];
		guns[0] = int.Parse (s[10]);
		guns[1] = int.Parse (s[11]);
		guns[2] = int.Parse (s[12]);
		guns[3] = int.Parse (s[13]);
		
		color = int.Parse (s[14]);
		
		
		
		
		// Fields from 15 on are optional tokens, so positions shift: with "cc2", the colors are at
		// 16–17, uid at 18, upgrades at 19 and the hold from 20; a line with no cc token has its
		// uid token at 15.
		int index = 15;
		
		if(s.Length >= 16 && s[15].Substring(0,2) == "cc") { //new
			int custColorsNr = UnityScript.Lang.UnityBuiltins.parseInt (s[15].Substring(2));
			index++;
			if(custColorsNr > 0) {
				customColors = new Color[custColorsNr];
				for(int i = 0; i < customColors.Length; ++i) {
					customColors[i] = IntToColor(UnityScript.Lang.UnityBuiltins.parseInt (s[index]));
					index++;
				}
			}
		}
		
		if(s[index].Substring(0,3) == "uid") { //new
			uid = UnityScript.Lang.UnityBuiltins.parseInt (s[index].Substring(3));
			index++;
		}else uid = (int)(Time.time*1000);
		
		
		//upgrade
		upgrade.LoadFromString(s[index]);
		index++;
		//hold
		hold = new CargoHold ();
		hold.LoadFromStringTable( s, index);
		
		
		///fix for bad values
		ShipDataElement data = ShipData.Get(typeID);
		// Saved values are clamped into 0 up to the type's limits; these run after upgrades are
		// loaded and the calls receive this record.
		for(int i = 0; i < 4; ++i) guns[i] = Mathf.Clamp (guns[i], 0, data.GetGuns(i));
		
		crew = Mathf.Clamp (crew, 0, ShipData.GetCrew(this));
		hull = Mathf.Clamp (hull, 0, ShipData.GetHull(this));
		hullLeft = Mathf.Clamp (hullLeft, 0, ShipData.GetHull(this));
		sail = Mathf.Clamp (sail, 0, ShipData.GetSail(this));
		sailBack = Mathf.Clamp (sailBack, 0, ShipData.GetSail(this));
		
		if(hold != null) hold.SetSize( ShipData.GetCargoSize(this) );
		
		// Only ever deactivates a ship; it never reactivates one.
		CheckCrew();
	}
	
	public virtual void CheckCrew() {
		if(crew < ShipData.GetMinCrew(typeID)) activeShip = false;
	}
	
	public virtual bool HasSailCrew() {
		return crew >= ShipData.GetMinCrew(typeID);
	}
	
	public virtual bool HasBattery(batteryDirection b)
	{
		// Directions with an int value below 2 always exist; front and back need their cannon
		// upgrade.
		return ( (int)b < 2 || ((b == batteryDirection.front && upgrade.Has ((int)eUpgrade.cannonFront)) || (b == batteryDirection.back && upgrade.Has ((int)eUpgrade.cannonBack))) );
	}
	
	public virtual bool AddCannon()
	{
		// Adds one gun to the first battery, in order 0–3, that is below its allowed count;
		// returns false when all are full.
		bool added = false;
		int[] allGuns = new int[4];
		ShipDataElement data = ShipData.Get (typeID);
		for(int i = 0; i < 4; ++i) {
			if(HasBattery((batteryDirection)i)) allGuns[i] = data.GetGunsCount (i);
			else allGuns[i] = 0;
		}
		for(int i = 0; i < 4; ++i) {
			if(guns[i] < allGuns[i]) {
				guns[i]++;
				added = true;
				break;
			}
		}
	
		return added;
	}
	
	public virtual bool AddCannon(batteryDirection b)
	{
		bool added = false;
		int allGuns = 0;
		ShipDataElement data = ShipData.Get (typeID);
		// Without the battery the limit stays 0, so nothing is added.
		if(HasBattery(b)) allGuns = data.GetGunsCount ((int)b);
		
		if(guns[(int)b] < allGuns) {
			guns[(int)b]++;
			added = true;
		}
		
		return added;
	}
	
	
	
	public virtual void AddUpgrade(eUpgrade id) {
		// Records the upgrade first, then applies its effect to the live ship if one exists.
		upgrade.Add ((int)id);
		
		
		switch(id) {
			case eUpgrade.cannonFront:
				// Battery indices 2 and 3 match the front and back slots of the guns array.
				if(ship) ship.ActivateBattery(2);
				break;
			case eUpgrade.cannonBack:
				if(ship) ship.ActivateBattery(3);
				break;
			case eUpgrade.hp1:
			case eUpgrade.hp2:
				if(ship) ship.RepairHull(false, 1000);
				if(ship) ship.RepairHull(true, 1000);
				break;
			case eUpgrade.sail1:
			case eUpgrade.sail2:
				if(ship) ship.RepairSail(false, 1000);
				if(ship) ship.RepairSail(true, 1000);
				break;
			case eUpgrade.cargo1:
			case eUpgrade.cargo2:
				// Resized even with no spawned ship, since the hold belongs to this record.
				hold.SetSize ( ShipData.GetCargoSize(this) );
				break;				
			default: break;
		}
		
		// Re-registers the record so the ship picks up the new state.
		if(ship) ship.AddManifest(this);
	}
	
	public virtual bool IsShipDamaged() {
		ShipDataElement data = ShipData.Get(typeID);
		int totalHp = hull + hullLeft + sail + sailBack + GetTotalGunsCount();
		// Maximum counts both sides of hull and sail plus guns allowed by the front and back
		// upgrades, so any loss below full makes it damaged.
		int maxHp = ShipData.GetHull(this) * 2 + ShipData.GetSail(this) * 2 + data.GetTotalGunsCount(upgrade.Has((int)eUpgrade.cannonFront), upgrade.Has ((int)eUpgrade.cannonBack));
		return totalHp < maxHp;
	}
	
	public virtual void Maintanence() {
		if(type != eManifest.ship) return;
		
		// If crew falls short of the required maintenance crew, each hull and sail value loses the
		// shortfall, floored at 1; required 20 with crew 15 takes 5 off each, and hull 3 becomes
		// 1.
		int w = ShipData.GetMaintanenceCrew(typeID);
		if(crew < w) {
			w -= crew;
			sail = Mathf.Max(1, sail - w);
			sailBack = Mathf.Max(1, sailBack - w);
			hull = Mathf.Max(1, hull - w);
			hullLeft = Mathf.Max(1, hullLeft - w);
		}
	}
	
	public static int ColorToInt(Color c) {
		// Packs RGBA into one byte each, red lowest and alpha highest; opaque red gives 255 + (255
		// << 24) = -16776961, so alpha of 128 or more yields a negative int.
		return Mathf.RoundToInt( Mathf.Clamp(c.r * 255, 0, 255) ) + (Mathf.RoundToInt( Mathf.Clamp(c.g * 255, 0, 255) ) << 8) + 
			(Mathf.RoundToInt( Mathf.Clamp(c.b * 255, 0, 255) ) << 16) + (Mathf.RoundToInt( Mathf.Clamp(c.a * 255, 0, 255) ) << 24);
	}
	
	public static Color IntToColor(int c) {
		// Masking each byte with 0xFF undoes the sign-extended shift, so negative packed values
		// decode correctly.
		return new Color( ((c & 0xFF) / 255f), ((c >> 8 & 0xFF)) / 255f, ((c >> 16 & 0xFF) / 255f), ((c >> 24 & 0xFF) / 255f));
	}
	
	virtual public void Main() {}
}

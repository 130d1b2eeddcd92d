/*
 * Shows a building panel for the current base: it fills in the name, description, level and price
 * for one building type, then offers build, upgrade, unlock or demolish and carries out the chosen
 * action. The single instance is captured the first time the component is enabled, and the static
 * Init routes every call through it. InitInt stores the type, manifest and price that OnBuild and
 * OnDemolishConfirmMsg later read, and a null manifest means the building is not owned yet.
 * Closing the panel shows hideWindow and hideWindow2 again, which are hidden while it is open.
 */
using UnityEngine;
using System;

[Serializable]
public class Ship_UI_Building : MonoBehaviour
{
	public TextMesh bName;
	public TextMesh bDescr;
	public TextMesh bPrice;
	public TextMesh bLevel;

	public TextMesh buttonText;
	public GameObject button;
	public GameObject hideWindow;
	public GameObject hideWindow2;
	public GameObject windowShop;
	public GameObject buttonDemolish;

	private eBuilding type;
	private Manifest m;
	private int price;

	///
	///	INITIALIZATION
	///
	
	[NonSerialized]
	public static Ship_UI_Building instance;
	
	/// <summary>
	/// Relies on instance having been set by OnEnable; calling this before any panel was enabled
	/// dereferences a null instance.
	/// </summary>
	public static void Init (eBuilding btype, Manifest bm) {instance.InitInt(btype, bm);}
	
	virtual public void InitInt (eBuilding btype, Manifest bm) {
	
		gameObject.SetActive(true);
		
		type = btype;
		m = bm;
		
		bool canBuild = false;
		
		bDescr.text = BuildingDescription(type, m);
		bDescr.gameObject.SendMessage("TextChanged", SendMessageOptions.DontRequireReceiver);
		
		eBuilding prev = BData.PrevRequired(btype);
		
		if (m != null) {												// has this building
			
			bName.text = m.myName;
			bLevel.text = Trl.Get("tLevel") + " " + m.b_level;
			
			if (BData.CanUpgrade(type, m.b_level)) {					// can be upgraded
				button.SetActive (true);
				buttonText.text = Trl.Get("tUpgrade");
				price = BData.UCost(type, m.b_level);
			} else {
				button.SetActive (false);
				price = 0;
			}
			buttonDemolish.SetActive(true);
			
		} else if (prev == eBuilding.num || Player.GetBuildingsInThisBase()[(int)prev] != null) {	// dont have this building yet, but can be built
			 
			price = BData.BCost(type);
			bName.text = BData.GetName(type);
			button.SetActive (true);
			
			// Premium houses and the fort show "unlock" while the player lacks that feature, and
			// OnBuild then opens the shop instead of charging gold.
			if (((type == eBuilding.Church || type == eBuilding.Brothel || type == eBuilding.Casino) && !Player.special.HasPremiumHouses()) ||
			    (type == eBuilding.Fort && !Player.special.HasBaseFort())){
				buttonText.text = Trl.Get("tUnlock");
			}  else {
				buttonText.text = Trl.Get("tBuild");
			}
				
			bLevel.text = string.Empty;
			canBuild = true;
			buttonDemolish.SetActive(false);
			
		} else {																	// there are prev building requirements - dont show
			
			price = 0;
			bName.text = BData.GetName(type);
			button.SetActive (false);
			bLevel.text = string.Empty;
			canBuild = false;
			buttonDemolish.SetActive(false);
			
		}
		
		if (price > 0) bPrice.text = Trl.Get("tPrice") + " " + price;
		else bPrice.text = string.Empty;
		
		// Only the upgrade and blocked branches leave canBuild false, so only they lose the button
		// for lack of gold: an upgrade costing 500 with 300 gold hides it, while a new build
		// costing 500 keeps it and OnBuild returns without effect.
		if (Player.GetGold() < price && !canBuild) button.SetActive (false);
		
	}

	///
	///	Main BEHAVIOUR
	///
	
	virtual public void OnEnable () {	

		// The first enable only registers this component and deactivates it, so the panel starts
		// hidden; later enables, such as the one in InitInt, hide the windows behind it.
		if (!instance) {
			instance = this;
			gameObject.SetActive(false);
		} else {
			if (hideWindow) hideWindow.SetActive(false);
			if (hideWindow2) hideWindow2.SetActive (false);
		}
	}
	
	///
	///	OnBuild
	///
	
	virtual public void OnBuild () {
		
		if (m == null) {
			
			// The unlock path charges nothing: it closes this panel and the in-game window and
			// opens the shop.
			if (((type == eBuilding.Church || type == eBuilding.Brothel || type == eBuilding.Casino) && !Player.special.HasPremiumHouses()) ||
			    (type == eBuilding.Fort && !Player.special.HasBaseFort())) {
				
				gameObject.SetActive(false);
                if (hideWindow) hideWindow.SetActive(true);
                if (hideWindow2) hideWindow2.SetActive(true);
					
				IngameUI.GetWindow().SetActive(false);
				windowShop.SetActive(true);

				return;
			}
			
			if (price > Player.GetGold()) return;
		
			Player.AddGold(-price);
			
			Player.AddManifest (BData.Construct (type));
			
			if (type == eBuilding.Fort) BaseFort.UpdateFort();
			
			gameObject.SetActive(false);
			if (hideWindow) hideWindow.SetActive(true);
			if (hideWindow2) hideWindow2.SetActive (true);
			
		} else {
			
			if (price > Player.GetGold()) return;
			
			Player.AddGold(-price);
			
			BData.Upgrade(m);
			
			if (type == eBuilding.Fort) BaseFort.UpdateFort();
			
			gameObject.SetActive(false);
			if (hideWindow) hideWindow.SetActive(true);
			if (hideWindow2) hideWindow2.SetActive (true);
			
		}
		
		// Reached only after a successful build or upgrade; the unlock and not-enough-gold paths
		// return before this.
		Player.RaiseChangesCounter();
		
	}
	
	///
	///	BuildingDescription
	///
	
	virtual public string BuildingDescription (eBuilding type, Manifest m) {
		
		eBuilding prev = BData.PrevRequired(type);
		
		string s = Trl.Get("t"+type+"_Descr");
		
		// Line breaks in the translated text are flattened so the extra lines added below are the
		// only ones.
		s = s.Replace("\n", " ");
		
		switch (type) {
		case eBuilding.Warehouse:
			if (m!=null) s += " " + m.hold.GetTotalWeight() + "/" + m.hold.GetSize();
			else s += " 0";
			break;
		case eBuilding.Shipyard:
			break;
		case eBuilding.Fort:
			// Cannon count grows by 3 per level from 8, e.g. level 2 shows 14.
			if (m != null) s += "\n" + Trl.Get("tFortCannons") + " " + (8 + m.b_level * 3);
			break;
		case eBuilding.Shop:
		case eBuilding.Tavern:
		case eBuilding.Church:
		case eBuilding.Casino:
		case eBuilding.Brothel:
			if (m != null) s += "\n" + Trl.Get("tGold") + ": " + BData.Production(m) + Trl.Get("tPerWeek");
			break;
		default:
			if (m != null) s += "\n" + Trl.Get("tProduction") + " " + BData.Production(m) + Trl.Get("tPerWeek");
			break;
			
		}
		
		// The missing-prerequisite note is added only for buildings not yet owned.
		if (m == null && prev != eBuilding.num && Player.GetBuildingsInThisBase()[(int)prev] == null) {
			s += "\n\n" + Trl.GetFormat("tBuildPrevBuildingRequired", BData.GetName(prev));
		}

		return s;
		
	}
	
	///
	///	OnDemolish
	///
	
	virtual public void OnDemolish() {
		string str = Trl.GetFormat("tDemolishConfirmMsg", BData.GetName(type));
		// Nothing is removed here; demolition happens only if the message box returns true to
		// OnDemolishConfirmMsg.
		Mission_UI.MessageBoxNoTranslate (str, true, new CallableAction<bool>(OnDemolishConfirmMsg), false, false);
	}
	
	virtual public void OnDemolishConfirmMsg(bool result) {
		if (!result) return;
		
		// Removes the manifest from the player first, then lets BData tear it down, and clears the
		// fort separately when the building is a fort.
		Player.RemoveManifest (m);
		BData.Demolish(m);
		if (type == eBuilding.Fort) BaseFort.DemolishFort();
		Player.RaiseChangesCounter();
		
		gameObject.SetActive(false);
		if (hideWindow) hideWindow.SetActive(true);
		if (hideWindow2) hideWindow2.SetActive (true);			
	}
	
}

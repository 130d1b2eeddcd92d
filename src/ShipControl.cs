/*
 * Drives the selected player ship and its in-game controls and HUD. Awake stores the only instance
 * in a static field, which the static wrappers use. Start waits some frames, reads the ships
 * spawned in the current area, selects one and starts two polling coroutines that refresh the
 * battery labels and the spyglass info. Changes of selection go through ChangeShip and
 * ActivateShip, which reparent the range visuals to the ship and call SetBattery, UpdateAmmoText
 * and UpdateShipMode so the cones, counters and mode messages match that ship. Update then turns
 * the battery indicator to face the camera, draws the wind dead-angle meter, shows reload
 * progress, runs autofire, and reads keyboard and accelerometer input. Most static wrappers read
 * instance without a null check, so they need Awake to have run first.
 */
using UnityEngine;
using System;
using System.Collections;

[System.Serializable]
public class ShipControl : MonoBehaviour
{
	[System.NonSerialized]
	public static float stern;
	/// <summary>
	/// The selected ship, or null when no ship could be taken from ships; most methods return early
	/// while it is null.
	/// </summary>
	private Ship ship;
	public GameObject exitWarning;
	public TextMesh exitWarningText;
	public GameObject ammoWindow;
	public GameObject showShipInfoButton;
	public GameObject hideShipInfoButton1;
	public GameObject hideShipInfoButton2;
	public GameObject showCargoShopButton;
	public GameObject hideCargoShopButton1;
	public GameObject hideCargoShopButton2;
	public GameObject showShipsManageButton;
	public GameObject hideShipsManageButton;
	public GameObject showAIManageButton;
	public GameObject hideAIManageButton;
	public GameObject showMapButton;
	/// <summary>
	/// UpdateKeyboard scans these; while any of them is active, the ShowMap key does not press
	/// showMapButton.
	/// </summary>
	public GameObject[] mapOffButtons;
	public GameObject hideMapButton;
	public GameObject showBatteriesButton;
	public GameObject hideBatteriesButton;
	public GameObject showKeyboardInputButton;
	public GameObject keyboardHelpScreen;
	public GameObject sailsRootObject;
	/// <summary>
	/// Update moves sailsRootObject to this anchor or to sailsPosForWheelInvisible whenever
	/// IsShowSteeringWheel changes.
	/// </summary>
	public GameObject sailsPosForWheelVisible;
	public GameObject sailsPosForWheelInvisible;
	public GameObject sailOnButton;
	public GameObject sailOffButton;
	public GameObject sailOnBackButton;
	public GameObject sailOffBackButton;
	public GameObject mortarRange;
	/// <summary>
	/// Player ships spawned in the current area. It is replaced as a whole from
	/// Player.GetSpawnedShipsInThisArea, or grown and shrunk by AddShipLocal and RemoveShipLocal.
	/// </summary>
	public Ship[] ships;
	public TextMesh infoLuneta;
	/// <summary>
	/// Indexed by battery direction 0 to 3, the same values SetBattery and
	/// UpdateBatteryInfoCoroutine cast to batteryDirection; batteryPos holds the matching indicator
	/// of each label.
	/// </summary>
	public TextMesh[] batteryInfo;
	public Transform batteryPivot;
	public Transform[] batteryPos;
	/// <summary>
	/// rangeR and rangeL are the two edges of the firing cone; UpdateBattery places, turns and
	/// scales them, and ActivateShip parents them to the ship so they move with it.
	/// </summary>
	public Transform rangeR;
	public Transform rangeL;
	/// <summary>
	/// rangeIcon shows reload progress through its material's _progress value; rangeIcon2 is the
	/// second icon, shown only for double shots.
	/// </summary>
	public Transform rangeIcon;
	public Transform rangeIcon2;
	public GameObject fireUI;
	public GameObject showFireUIbutton;
	/// <summary>
	/// Both arrays are indexed by the battery's ammoType; ammoButtonMaterial also uses slot 4 for a
	/// double shot.
	/// </summary>
	public Material[] rangeIconMaterial;
	public Material[] ammoButtonMaterial;
	public Renderer ammoButton;
	/// <summary>
	/// Slots 0 to 3 show the cargo counts for cargo ids 0 to 3, and slot 4 shows the explball count
	/// when the ship has a mortar.
	/// </summary>
	public TextMesh[] ammoText;
	public GameObject buttonOpenSkills;
	public GameObject buttonCloseSkills;
	/// <summary>
	/// UpdateAmmoText fills slot 0 with barrels, slot 1 with oil, slot 5 with rum and slot 2 with
	/// the cannonball count.
	/// </summary>
	public TextMesh[] extraText;
	/// <summary>
	/// Slot 0 is active while the spyglass is off and slot 1 while it is on; ZoomOnOff swaps them.
	/// </summary>
	public GameObject[] zoomOnOffScreen;
	/// <summary>
	/// Slots 0 and 1 mark the two edges of the dead angle and slot 2 the wind direction. Awake
	/// unparents them and Update places them in world space.
	/// </summary>
	public Transform[] deadAngleMeter;
	public Material[] deadAngleMaterial;
	/// <summary>
	/// Position of ship in ships. UpdateShips sets it to -1 so that the next ChangeShip(1) gives 0.
	/// </summary>
	private int index;
	/// <summary>
	/// Selected battery direction. UpdateBattery draws 0 on the +x side, 1 on the -x side, 2 at the
	/// bow and 3 at the stern, and UpdateLooker picks the directions the same way.
	/// </summary>
	private int batteryDir = 0;
	private CannonBattery battery;
	/// <summary>
	/// Stays false until Start has read the ship list; Update does nothing before then.
	/// </summary>
	private bool ready;
	/// <summary>
	/// Child "Follow" of rangeIcon, used as the camera center in guns mode; ActivateShip copies the
	/// ship's rotation onto it.
	/// </summary>
	private Transform follow;
	/// <summary>
	/// Last result of IsShowSteeringWheel; Update moves the sails root only when the result differs
	/// from it.
	/// </summary>
	private bool lastShowSteeringWheel = true;
	/// <summary>
	/// Set in Awake. The static accessors and Instance() return or use this object.
	/// </summary>
	[System.NonSerialized]
	private static ShipControl instance;
	public GameIAPShop_Callbacks iapShopScript;
	/// <summary>
	/// Set by ActivateShip from the selected ship's upgrade 24; it controls the mortar range marker
	/// and the mortar ammo counter.
	/// </summary>
	public bool hasMortar;
	/// <summary>
	/// Layer mask passed to the SphereCast in CastFire.
	/// </summary>
	[System.NonSerialized]
	private static int layerMask = 16384;

	public void ClearSavegame()
	{
		Player.ClearSavegame();
	}

	public static int GetBatteryDir()
	{
		return instance.batteryDir;
	}

	/// <summary>
	/// Leaves at once when in base or town. In multiplayer, MultiplayerGame decides between leaving
	/// at once and showing one of two warnings. Anywhere else the plain exit warning is shown.
	/// </summary>
	public void ExitGame()
	{
		if (Player.IsInBaseOrTown())
			StartCoroutine(ExitGameNow());
		else if (MultiplayerGame.instance)
			if (MultiplayerGame.instance.IsExitGameWithoutWarning())
				StartCoroutine(ExitGameNow());
			else if (MultiplayerGame.instance.IsExitGameWithoutPenalty())
			{
				exitWarningText.text = Trl.Get("tExitWarningMultiNoPenalty");
				exitWarning.SetActive(true);
			}
			else
			{
				exitWarningText.text = Trl.Get("tExitWarningMultiWithPenalty");
				exitWarning.SetActive(true);
			}
		else
		{
			exitWarningText.text = Trl.Get("tExitWarning");
			exitWarning.SetActive(true);
		}
	}

	/// <summary>
	/// Multiplayer hands the exit to Mission_UI. Single player saves, marks Player as not
	/// initialized and waits one frame after saving before loading the main menu.
	/// </summary>
	public IEnumerator ExitGameNow()
	{
		if (MultiplayerGame.instance)
			StartCoroutine(Mission_UI.Instance().BackFromMissionToBase(eBackFromMulti.Exit));
		else
		{
			Player.SaveOnExitToMainMenu();
			Player.initialized = false;
			yield return null;
			LoadingLevel.LoadLevel(LoadingLevel.levelMainMenu, false);
		}
	}

	/// <summary>
	/// zoomOnOffScreen[1] starts hidden, matching the spyglass being off.
	/// </summary>
	public void Awake()
	{
		instance = this;
		zoomOnOffScreen[1].SetActive(false);
		ready = false;
		follow = rangeIcon.Find("Follow");
		// Detached so the meters keep the world rotation Update gives them instead of following a
		// parent's rotation.
		deadAngleMeter[0].parent = null;
		deadAngleMeter[1].parent = null;
		deadAngleMeter[2].parent = null;
	}

	/// <summary>
	/// Runs as a coroutine. It yields seven frames before reading ships and three more before
	/// choosing a battery and starting the HUD coroutines.
	/// </summary>
	public IEnumerator Start()
	{
		yield return null;
		yield return null;
		yield return null;
		yield return null;
		yield return null;
		yield return null;
		yield return null;
		// Setting throwTime to now lets ThrowBarrel and ThrowOil work at once.
		throwTime = Time.time;
		// Update skips the wind meter in base or town, so the meter is hidden and its material
		// made transparent here.
		if (Player.IsInBaseOrTown())
		{
			deadAngleMeter[2].gameObject.SetActive(false);
			deadAngleMaterial[0].SetColor("_TintColor", new Color(0, 0, 0, 0));
		}
		ships = Player.GetSpawnedShipsInThisArea();
		ready = true;
		foreach (Ship s in ships)
		{
			// Each ship gets its own AI type through a SetBehaviour message.
			s.gameObject.SendMessage("SetBehaviour", s.manifest.aiType);
		}
		// index is still at its default 0 here, so the first ship in the list is selected.
		ActivateShip();
		yield return null;
		yield return null;
		yield return null;
		SetBattery(0);
		UpdateAmmoText();
		StartCoroutine(UpdateBatteryInfoCoroutine());
		StartCoroutine(UpdatePlayerAndEnemyInfo());
		// In base or town the selected ship is stopped and every ship's sails are set to none.
		if (Player.IsInBaseOrTown())
		{
			ship.Stop();
			UpdateShipMode();
			foreach (Ship s in ships)
				s.SetSailState(eSailState.none);
			Message.Hide();
			StartCoroutine(CheckAddItemsFromCloud());
		}
	}

	public static ShipControl Instance()
	{
		return instance;
	}

	/// <summary>
	/// The list is refreshed only while the selected ship is in the player's area. A null list
	/// clears ship. If the selected ship is still in the list, nothing else changes.
	/// </summary>
	public static void UpdateShips()
	{
		if (instance.ship.manifest.area == Player.area)
		{
			instance.ships = Player.GetSpawnedShipsInThisArea();
			if (instance.ships == null)
			{
				instance.ship = null;
				return;
			}
			foreach (Ship s in instance.ships)
				if (s == instance.ship)
					return; // Player's ship is in area, everything is fine.
		}
		// Set it to -1 to show Admiraltly flags.
		instance.index = -1;
		// With index -1, ChangeShip(1) computes (-1 + 1) % n = 0 and selects the first ship. With
		// a null or empty list the index stays at -1 and ActivateShip returns without changing
		// ship.
		instance.ChangeShip(1);
	}

	/// <summary>
	/// Waits three seconds, then polls once a second until the in-game UI is visible. It then
	/// applies the items in the semicolon-separated add_sku_items list and reports them all in one
	/// message box.
	/// </summary>
	public IEnumerator CheckAddItemsFromCloud()
	{
		if (CloudSave_UserSession.add_sku_items.Length == 0)
			yield break;
		if (!Player.IsInBaseOrTown())
			yield break;
		yield return new WaitForSeconds(3);
		while (!IngameUI.IsVisible())
			yield return new WaitForSeconds(1);
		int id;
		string[] skuItems = CloudSave_UserSession.add_sku_items.Split(';');
		string msg = Trl.Get("tInfoRestoredSkuItemsFromCloud");
		for (id = 0; id < skuItems.Length; id ++)
		{
			skuItems[id] = skuItems[id].Trim();
			msg += "\n";
			// Entry form "plans=A-B": A is the ship type id and B the durability percent, so
			// "plans=12-80" gives type 12 at 80%. An entry without exactly two parts, or with an
			// unknown type, adds only a blank line to the message.
			if (skuItems[id].StartsWith("plans=", StringComparison.OrdinalIgnoreCase))
			{
				string[] plans = skuItems[id].Substring(6).Split('-');
				if (plans.Length == 2)
				{
					// parse data
					int planShipTypeId = int.Parse(plans[0]);
					int planShipDurabilityPercent = int.Parse(plans[1]);
					// check ship type and count guns
					ShipDataElement typeShip = ShipData.Get(planShipTypeId);
					if (typeShip)
					{
						string planShipName = ShipData.GetTypeName(planShipTypeId);
						int planShipGuns = typeShip.GetTotalGunsCount(true, true);
						Player.RestoreShipPlans(planShipTypeId, planShipDurabilityPercent);
						string msgPlans = Trl.GetFormat("tShipBlueprintsFor", "" + planShipDurabilityPercent, planShipName, "" + planShipGuns);
						msg += msgPlans.Replace("\n", " ");
					}
				}
			}
			else
			{
				// Any other entry is passed to the shop with system_prefix in front, and its
				// translated name is added to the message.
				iapShopScript.AddSkuFromOtherSource(GameIAPShop_Callbacks.system_prefix + skuItems[id]);
				msg += Trl.Get("tName_" + GameIAPShop.GetSkuForTrl(skuItems[id]));
			}
		}
		// Cleared after processing, so the items are not applied again on the next check.
		CloudSave_UserSession.add_sku_items = String.Empty;
		MultiplayerWWW.ResetAddSkuItems();
		Mission_UI.MessageBoxNoTranslate(msg, false, null);
	}

	/// <summary>
	/// SetAmmo(0) first switches double off and selects ammo 0 on the current battery. Only after
	/// that is double switched on for that direction.
	/// </summary>
	public void SetDouble()
	{
		SetAmmo(0);
		ship.SetDouble(batteryDir, true);
		UpdateAmmoText();
		UpdateBattery();
	}

	public static Ship GetShip()
	{
		return instance.ship;
	}

	public static Ship[] GetShips()
	{
		return instance.ships;
	}

	/// <summary>
	/// In guns mode follow is a child of rangeIcon, which ActivateShip parents to the ship.
	/// </summary>
	public static Transform GetShipCameraCenter()
	{
		// looking from inside ship
		if (instance.ship.mode == eShipMode.guns)
			return instance.follow;
		// looking from outside of a ship or from captains cabin
		return instance.ship.transform;
	}

	/// <summary>
	/// Finds where the selected ship sits in the fresh list before stepping. If it is not in the
	/// list, the old index is used and ChangeShip wraps it.
	/// </summary>
	public void NextShip()
	{
		// Update ships array first.
		int i;
		ships = Player.GetSpawnedShipsInThisArea();
		for (i = 0; i < ships.Length; i ++)
		{
			if (ships[i] == ship)
			{
				index = i;
				break;
			}
		}
		ChangeShip(1);
	}

	public void PreviousShip()
	{
		// Update ships array first.
		int i;
		ships = Player.GetSpawnedShipsInThisArea();
		for (i = 0; i < ships.Length; i ++)
		{
			if (ships[i] == ship)
			{
				index = i;
				break;
			}
		}
		ChangeShip(-1);
	}

	/// <summary>
	/// Wraps in both directions. With 3 ships, index 2 and +1 gives 0. Index 0 and -1 gives -1,
	/// which becomes 2. CameraMovement.town is reset on every call.
	/// </summary>
	public void ChangeShip(int i)
	{
		CameraMovement.town = null;
		if (ships != null && ships.Length > 0)
			if (i > 0)
				index = (index + 1) % ships.Length;
			else
			{
				index--;
				if (index < 0)
					index = ships.Length - 1;
			}
		ActivateShip();
		UpdateBattery();
	}

	public static void SelectShip(Ship s)
	{
		instance.SelectShipLocal(s);
	}

	/// <summary>
	/// Does nothing when s is not in ships.
	/// </summary>
	public void SelectShipLocal(Ship s)
	{
		int i;
		for (i = 0; i < ships.Length; i ++)
		{
			if (ships[i] == s)
			{
				index = i;
				ActivateShip();
				break;
			}
		}
	}

	public static void RemoveShip(Ship sr)
	{
		// if this's Coop game, we can call it even if no ShipControl
		if (!instance)
			return;
		instance.RemoveShipLocal(sr);
	}

	/// <summary>
	/// A removed selected ship is first stepped away from. Removal copies the last entry over the
	/// removed one and drops the last slot, so order is not kept: [A,B,C] without A becomes [C,B,C]
	/// and then [C,B]. index is not changed by this.
	/// </summary>
	public void RemoveShipLocal(Ship sr)
	{
		if (sr == ship)
			ChangeShip(1);
		bool found = false;
		int i;
		// Replace deleted item by last one.
		for (i = 0; i < ships.Length; i ++)
		{
			if (ships[i] == sr)
			{
				ships[i] = ships[ships.Length - 1];
				found = true;
				break;
			}
		}
		// Return array back to its regular state.
		if (!found)
			return;
		Ship[] old = ships;
		ships = new Ship[old.Length - 1];
		for (i = 0; i < old.Length - 1; i ++)
			ships[i] = old[i];
	}

	public static bool HasShips()
	{
		if (instance == null)
			return false;
		if (instance.ships == null)
			return false;
		if (instance.ships.Length == 0)
			return false;
		return true;
	}

	public static void AddShip(Ship sa)
	{
		instance.AddShipLocal(sa);
	}

	/// <summary>
	/// Duplicates are ignored; otherwise the array grows by one with sa appended. ships must not be
	/// null.
	/// </summary>
	public void AddShipLocal(Ship sa)
	{
		int i;
		for (i = 0; i < ships.Length; i ++)
			if (ships[i] == sa)
				return;
		Ship[] old = ships;
		ships = new Ship[old.Length + 1];
		for (i = 0; i < old.Length; i ++)
			ships[i] = old[i];
		ships[i] = sa;
	}

	/// <summary>
	/// Returns unless index is a valid slot.
	/// </summary>
	public void ActivateShip()
	{
		if (ships == null)
			return;
		if (ships.Length <= 0)
			return;
		if (ships.Length <= index)
			return;
		if (index < 0)
			return;
		ship = ships[index];
		if (ship)
		{
			follow.rotation = ship.transform.rotation;
			// Parenting the range visuals to the ship makes their local positions in UpdateBattery
			// relative to the ship.
			rangeR.parent = ship.transform;
			rangeL.parent = ship.transform;
			rangeIcon.parent = ship.transform;
			rangeIcon2.parent = ship.transform;
			hasMortar = ship.manifest.upgrade.Has(24);
			mortarRange.SetActive(hasMortar);
			mortarRange.transform.parent = ship.transform;
			// The battery is cleared so that UpdateShipMode or SetBattery picks one from the newly
			// selected ship.
			battery = null;
			if (!Player.IsInBaseOrTown())
				SetBattery(0);
			// Reapplies the ship's current mode so the HUD matches the new ship.
			StartCoroutine(SetShipMode((int)ship.mode));
			UpdateAmmoText();
			UpdateShipMode();
		}
	}

	public void FireMortar()
	{
		if (ship.FireMortar())
			UpdateAmmoText();
	}

	public void MoveMortar()
	{
		if (ship.MoveMortar())
			UpdateShipMode();
	}

	// UI needs update after multiplayer cargo transfer.
	public static void UpdateUI()
	{
		if (instance)
			instance.UpdateAmmoText();
	}

	/// <summary>
	/// Counters are hidden at zero. The barrel and oil counters also need the player upgrades 1 and
	/// 25, and rum shows only while the ship is not using rum.
	/// </summary>
	public void UpdateAmmoText()
	{
		// Ammo in batteries.
		if (!ship)
			return;

		int i;
		int count;
		// Balls, chains, grape, mortar.
		for (i = 0; i < 4; i ++)
		{
			count = ship.GetCargoCount(i);
			if (count > 0)
			{
				ammoText[i].gameObject.SetActive(true);
				ammoText[i].text = "" + count;
			}
			else
				ammoText[i].gameObject.SetActive(false);
		}
		// Mortar separately.
		if (hasMortar)
		{
			count = ship.GetCargoCount((int)eCargo.explball);
			ammoText[4].text = "" + count;
			ammoText[4].gameObject.SetActive(true);
		}
		else
			ammoText[4].gameObject.SetActive(false);

		// Ammo in cargo.
		if (extraText[0])
		{
			count = ship.GetCargoCount((int)eCargo.barrelTrap);
			if (count > 0 && Player.upgrade.Has(1))
			{
				extraText[0].gameObject.SetActive(true);
				extraText[0].text = "" + count;
			}
			else // No barrels.
				extraText[0].gameObject.SetActive(false);
		}
		if (extraText[1])
		{
			count = ship.GetCargoCount((int)eCargo.oil);
			if (count > 0 && Player.upgrade.Has(25))
			{
				extraText[1].gameObject.SetActive(true);
				extraText[1].text = "" + count;
			}
			else // No oil barrels.
				extraText[1].gameObject.SetActive(false);
		}
		if (extraText[5])
		{
			count = ship.GetCargoCount((int)eCargo.rum);
			if (count > 0 && !ship.UsesRum())
			{
				extraText[5].gameObject.SetActive(true);
				extraText[5].text = "" + count;
			}
			else // No rum.
				extraText[5].gameObject.SetActive(false);
		}
		
		// Related to Skills.
		if (!buttonCloseSkills.activeSelf)
		{
			buttonOpenSkills.SetActive(extraText[0].gameObject.activeSelf ||
				extraText[1].gameObject.activeSelf ||
				extraText[5].gameObject.activeSelf);
		}
		
		// Balls count on the back of the ship.
		extraText[2].text = "" + ship.GetCargoCount((int)eCargo.ball);
	}

	public void Fire(batteryDirection i)
	{
		ship.Fire(i);
	}

	public void FireAuto()
	{
		ship.Fire((batteryDirection)batteryDir);
		UpdateAmmoText();
		UpdateBattery();
	}

	/// <summary>
	/// Does nothing without a selected battery. It switches double off on that direction before
	/// setting the ammo type.
	/// </summary>
	public void SetAmmo(int a)
	{
		if (!battery)
			return;
		ship.SetDouble(batteryDir, false);
		ship.SetAmmo(batteryDir, a);
		UpdateBattery();
		UpdateAmmoText();
	}

	/// <summary>
	/// Sail mode hides the fire UI and all range visuals. Guns mode makes sure a battery is
	/// selected, shows the cones and places the mortar marker. The mode message depends on whether
	/// sailState is none.
	/// </summary>
	public void UpdateShipMode()
	{
		eShipMode m = ship.mode;
		if (m == eShipMode.sail)
		{
			if (!Player.IsInBaseOrTown())
			{
				if (ship.sailState == eSailState.none)
					Message.Show(Trl.Get("tStopMode"), 3);
				else
					Message.Show(Trl.Get("tSailingMode"), 3);
			}
			fireUI.SetActive(false);
			if (showFireUIbutton && !Player.IsInBaseOrTown())
				showFireUIbutton.SetActive(true);
			rangeR.gameObject.SetActive(false);
			rangeL.gameObject.SetActive(false);
			rangeIcon.gameObject.SetActive(false);
			rangeIcon2.gameObject.SetActive(false);
			mortarRange.SetActive(false);
		}
		else if (m == eShipMode.guns)
		{
			if (!battery)
				SetBattery(batteryDir);
			if (ship.sailState == eSailState.none)
				Message.Show(Trl.Get("tReloadMode"), 3);
			else
				Message.Show(Trl.Get("tBattleMode"), 3);
			fireUI.SetActive(true);
			if (showFireUIbutton)
				showFireUIbutton.SetActive(false);
			rangeR.gameObject.SetActive(true);
			rangeL.gameObject.SetActive(true);
			rangeIcon.gameObject.SetActive(true);
			mortarRange.SetActive(hasMortar);
			if (hasMortar)
			{
				// The marker goes 170 units ahead of the mortar along its forward and is then
				// flattened to y = 0.
				mortarRange.transform.position = ship.GetMortar().transform.position + ship.GetMortar().transform.forward * 170;
				float waterY = 0;
				Vector3 pos = mortarRange.transform.position;
				pos.y = waterY;
				mortarRange.transform.position = pos;
			}
		}
		// The sail-state message is shown after the mode message.
		if (ship.sailState == eSailState.front)
			Message.Show(Trl.Get("tFrontSails"), 3);
		else if (ship.sailState == eSailState.back)
			Message.Show(Trl.Get("tBackSails"), 3);
	}

	/// <summary>
	/// In multiplayer before the match starts it only yields one frame and stops, leaving the mode
	/// as it is.
	/// </summary>
	public IEnumerator SetShipMode(int m)
	{
		if (MultiplayerGame.instance && !MultiplayerGame.instance.IsGameStarted())
		{
			yield return null;
			yield break;
		}
		if (!ship)
			yield break;
		ship.mode = (eShipMode)m;
		UpdateShipMode();
		UpdateBattery();
	}

	/// <summary>
	/// Positive d steps from guns with sails none to guns with full sails, and then to sail mode.
	/// Negative d steps from sail mode to guns, and from guns with full sails to sails none.
	/// </summary>
	public void ChangeShipMode(int d)
	{
		if (!ship)
			return;
		if (d > 0 && ship.mode == eShipMode.guns)
			if (ship.sailState == eSailState.none)
				ship.sailState = eSailState.full;
			else
				ship.mode = eShipMode.sail;
		else if (d < 0)
			if (ship.mode == eShipMode.sail)
				ship.mode = eShipMode.guns;
			else if (ship.mode == eShipMode.guns && ship.sailState == eSailState.full)
				ship.sailState = eSailState.none;
		UpdateShipMode();
		UpdateBattery();
	}

	/// <summary>
	/// Positive a adds front sails: FrontSail from none and FullSail from back. Negative a removes
	/// them: BackSail from full and Stop from front. Both checks read sailState after any earlier
	/// call in the same branch.
	/// </summary>
	public void SetSail(float a)
	{
		if (MultiplayerGame.instance && !MultiplayerGame.instance.IsGameStarted())
			return;
		if (!ship)
			return;
		if (a > 0)
		{
			if (ship.sailState == eSailState.none)
				ship.FrontSail();
			if (ship.sailState == eSailState.back)
				ship.FullSail();
		}
		else
		{
			if (ship.sailState == eSailState.full)
				ship.BackSail();
			if (ship.sailState == eSailState.front)
				ship.Stop();
		}
		UpdateShipMode();
	}

	/// <summary>
	/// Mirror of SetSail for the back sails: positive a calls BackSail from none and FullSail from
	/// front, negative a calls FrontSail from full and Stop from back.
	/// </summary>
	public void SetSailBack(float a)
	{
		if (MultiplayerGame.instance && !MultiplayerGame.instance.IsGameStarted())
			return;
		if (!ship)
			return;
		if (a > 0)
		{
			if (ship.sailState == eSailState.none)
				ship.BackSail();
			if (ship.sailState == eSailState.front)
				ship.FullSail();
		}
		else
		{
			if (ship.sailState == eSailState.full)
				ship.FrontSail();
			if (ship.sailState == eSailState.back)
				ship.Stop();
		}
		UpdateShipMode();
	}

	public void SetBattery(int a)
	{
		SetBattery(a, true);
	}

	/// <summary>
	/// Returns false with nothing changed in multiplayer before the match starts, without a ship,
	/// or in sail mode.
	/// </summary>
	public bool SetBattery(int a, bool selectActive)
	{
		if (MultiplayerGame.instance && !MultiplayerGame.instance.IsGameStarted())
			return false;
		if (!ship)
			return false;
		if (ship.mode == eShipMode.sail)
			return false;

		// If the requested direction has no active battery and selectActive is set, directions are
		// tried in the order 2, 3, 0, 1. If none has one, the ship is switched to sail mode. With
		// selectActive false the call just returns false, which the keyboard toggles rely on.
		if (!ship.GetActiveBattery((batteryDirection)a))
		{
			if (!selectActive)
				return false;
			a = 2;
			if (!ship.GetActiveBattery((batteryDirection)a))
			{
				a = 3;
				if (!ship.GetActiveBattery((batteryDirection)a))
				{
					a = 0;
					if (!ship.GetActiveBattery((batteryDirection)a))
					{
						a = 1;
						if (!ship.GetActiveBattery((batteryDirection)a))
						{
							ship.mode = eShipMode.sail;
							return false;
						}
					}
				}
			}
		}
		batteryDir = a;
		battery = ship.GetActiveBattery((batteryDirection)a);
		UpdateBattery();
		UpdateAmmoText();
		return true;
	}

	/// <summary>
	/// Camera position and forward are flattened to y = 0 before the nearest ship in that direction
	/// is searched for.
	/// </summary>
	public Ship FindShipForSpyglass()
	{
		Vector3 vf = CameraMovement.t.forward;
		Vector3 pos = CameraMovement.t.position;
		pos.y = 0;
		vf.y = 0;
		return ShipsManager.FindNearestShipInDirection(ship, pos, vf);
	}

	private Ship enemy;

	/// <summary>
	/// Labels are translated once. Every 0.42 s the loop syncs the sail buttons with sailState and,
	/// while the spyglass is on, fills infoLuneta with data on the ship being looked at.
	/// </summary>
	public IEnumerator UpdatePlayerAndEnemyInfo()
	{
		string[] labels = new string[] { Trl.Get("tSail") + " ",
			Trl.Get("tCrew") + " ",
			Trl.Get("tHull") + " ",
			Trl.Get("tDistance") + " ",
			Trl.Get("tYards"),
			Trl.Get("tSpeed") + " ",
			Trl.Get("tCaptainRank") + " ",
			Trl.Get("tDamage") + " +",
			Trl.Get("tReload") + " +" };
		yield return new WaitForSeconds(1);
		// this's very slow update, do it every second or so
		while (true)
		{
			yield return new WaitForSeconds(0.42f);
			int yards;
			Manifest m = null;
			if (ship)
			{
				if (sailOnButton)
					sailOnButton.SetActive(ship.sailState == eSailState.none || ship.sailState == eSailState.back);
				if (sailOffButton && sailOnButton)
					sailOffButton.SetActive(!sailOnButton.activeSelf);
				if (sailOnBackButton)
					sailOnBackButton.SetActive(ship.sailState == eSailState.none || ship.sailState == eSailState.front);
				if (sailOffBackButton && sailOnBackButton)
					sailOffBackButton.SetActive(!sailOnBackButton.activeSelf);
				if (ZoomIsOn())
				{
					enemy = FindShipForSpyglass();
					if (enemy)
					{
						m = enemy.manifest;
						// The world distance is scaled by 1.0936133 and truncated to an int for
						// the yards label.
						yards = (int)((enemy.transform.position - ship.transform.position).magnitude * 1.0936133f);
						// Cargo types show only their type name and distance.
						if (ShipData.IsCargo(m.typeID))
						{
							infoLuneta.text = ShipData.GetTypeName(m.typeID) + "\n";
							infoLuneta.text += labels[3] + yards + " " + labels[4] + "\n";
						}
						else
						{
							infoLuneta.text = m.myName + "\n" + ShipData.GetTypeName(m.typeID) + "\n\n";
							infoLuneta.text += labels[3] + yards + " " + labels[4] + "\n";
							infoLuneta.text += labels[5] + enemy.GetSpeedKNString() + " kn\n\n";
							infoLuneta.text += labels[0] + m.sail + " + " + m.sailBack + "\n";
							infoLuneta.text += labels[1] + m.crew + "\n";
							infoLuneta.text += labels[2] + m.hullLeft + " + " + m.hull;
							// Captain rank is shown only for non-player ships in single player
							// that still have crew. The bonuses are rank times 12% damage and rank
							// times 5% reload, so rank 2 gives +24% and +10%.
							if (enemy.party != eParty.player && !MultiplayerGame.instance && enemy.manifest.crew > 0)
							{
								infoLuneta.text += "\n\n" + labels[6] + "\n" + Trl.Get("tCaptainRank" + enemy.rank);
								if (enemy.rank > 0)
									infoLuneta.text += "\n" + labels[7] + (enemy.rank * 12) + "%\n" + labels[8] + (enemy.rank * 5) + "%";
							}
						}
					}
					else
						ZoomOnOff();
				}
			}
		}
	}

	/// <summary>
	/// Every 0.5 s each of the 4 directions gets a label. Missing batteries are hidden, the
	/// selected one is white and the rest tan. The label is the cannon count when ready (repeated
	/// on a second line for a double shot), a red X with no ammo, or "..." while reloading.
	/// </summary>
	public IEnumerator UpdateBatteryInfoCoroutine()
	{
		yield return new WaitForSeconds(1);
		while (true)
		{
			yield return new WaitForSeconds(0.5f);
			for (int i = 0; i < 4; i ++)
			{
				if (ship && ship.GetActiveBattery((batteryDirection)i))
				{
					CannonBattery bat = ship.GetActiveBattery((batteryDirection)i);
					batteryInfo[i].gameObject.SetActive(true);
					batteryPos[i].gameObject.SetActive(true);
					Color color;
					if (i == batteryDir)
						color = Color.white;
					else
						color = new Color(0.7f, 0.62f, 0.47f, 1f);
					batteryPos[i].renderer.material.SetColor("_Color", color);
					batteryInfo[i].color = color;
					if (bat.Ready())
					{
						int cc = bat.GetCannonsCount();
						batteryInfo[i].text = "" + cc;
						if (bat.IsDouble())
							batteryInfo[i].text += "\n" + cc;
						batteryPos[i].gameObject.SetActive(true);
					}
					else if (bat.NoAmmo())
					{
						batteryInfo[i].text = "X";
						batteryInfo[i].color = Color.red;
					}
					else
						batteryInfo[i].text = "...";
				}
				else
				{
					batteryInfo[i].gameObject.SetActive(false);
					batteryPos[i].gameObject.SetActive(false);
				}
			}
		}
	}

	/// <summary>
	/// rangeIcon2 is shown for double shots only in guns mode. The method returns before any
	/// geometry when there is no battery or the fire UI is hidden.
	/// </summary>
	public void UpdateBattery()
	{
		if (!ship)
			return;
		float yAdd = 1;
		float range = 100f;
		if (battery && battery.IsDouble())
			rangeIcon2.gameObject.SetActive(ship.mode == eShipMode.guns);
		else
			rangeIcon2.gameObject.SetActive(false);
		if (!battery || !fireUI.activeSelf)
			return;
		if (battery.NoAmmo())
		{
			rangeIcon.gameObject.SetActive(false);
			rangeIcon2.gameObject.SetActive(false);
		}
		else
		{
			rangeIcon.gameObject.SetActive(true);
			rangeIcon2.gameObject.SetActive(battery.IsDouble());
		}
		range = battery.GetRange();
		float sc = 10f;
		if (battery.IsDouble())
			ammoButton.material = ammoButtonMaterial[4];
		else
			ammoButton.material = ammoButtonMaterial[(int)battery.ammoType];
		rangeIcon.renderer.material = rangeIconMaterial[(int)battery.ammoType];
		rangeIcon2.renderer.material = rangeIconMaterial[(int)battery.ammoType];
		// The stern and bow cones start at the ship's end (z = ∓sizeV.z/2), turn by the battery
		// angle offset and reach 0.9 and 0.8 of the range; with range 100 the bow cone is 80 long.
		// A negative x scale mirrors one edge.
		if (batteryDir == 3)
		{
			rangeR.localPosition = new Vector3(battery.size/2, yAdd, -ship.sizeV.z/2);
			rangeR.localEulerAngles = new Vector3(0, 180 + battery.GetAngleOffset(), 0);
			rangeR.localScale = new Vector3(sc, 1, range * 0.9f);
			rangeL.localPosition = new Vector3(-battery.size/2, yAdd, -ship.sizeV.z/2);
			rangeL.localEulerAngles = new Vector3(0, 180 - battery.GetAngleOffset(), 0);
			rangeL.localScale = new Vector3(-sc, 1, range * 0.9f);
			rangeIcon.localPosition = new Vector3(5, yAdd, -ship.sizeV.z/2-12);
			rangeIcon2.localPosition = rangeIcon.localPosition + new Vector3(0,0,-8);
		}
		else if (batteryDir == 2)
		{
			rangeR.localPosition = new Vector3(battery.size/2, yAdd, ship.sizeV.z/2);
			rangeR.localEulerAngles = new Vector3(0, 0 - battery.GetAngleOffset(), 0);
			rangeR.localScale = new Vector3(-sc, 1, range * 0.8f);
			rangeL.localPosition = new Vector3(-battery.size/2, yAdd, ship.sizeV.z/2);
			rangeL.localEulerAngles = new Vector3(0, battery.GetAngleOffset(), 0);
			rangeL.localScale = new Vector3(sc, 1, range * 0.8f);
			rangeIcon.localPosition = new Vector3(5, yAdd, ship.sizeV.z/2+12);
			rangeIcon2.localPosition = rangeIcon.localPosition + new Vector3(0,0,8);
		}
		else if (batteryDir == 0)
		{
			// Side cones are centered on cz, which is built from the battery's center and local z
			// with opposite signs for the two sides. They start at x = ±sizeV.x/2 and reach the
			// full range.
			float cz = -battery.center + battery.transform.localPosition.z;
			rangeR.localPosition = new Vector3(ship.sizeV.x/2, yAdd, cz-battery.size/2);
			rangeR.localEulerAngles = new Vector3(0, 90 - battery.GetAngleOffset(), 0);
			rangeR.localScale = new Vector3(-sc, 1, range);
			rangeL.localPosition = new Vector3(ship.sizeV.x/2, yAdd, cz+battery.size/2);
			rangeL.localEulerAngles = new Vector3(0, 90 + battery.GetAngleOffset(), 0);
			rangeL.localScale = new Vector3(sc, 1, range);
			rangeIcon.localPosition = new Vector3(20, yAdd, cz);
			rangeIcon2.localPosition = rangeIcon.localPosition + new Vector3(11,0,0);
		}
		else if (batteryDir == 1)
		{
			float cz = battery.center + battery.transform.localPosition.z;
			rangeR.localPosition = new Vector3(-ship.sizeV.x/2, yAdd, cz+battery.size/2);
			rangeR.localEulerAngles = new Vector3(0, -90 - battery.GetAngleOffset(), 0);
			rangeR.localScale = new Vector3(-sc, 1, range);
			rangeL.localPosition = new Vector3(-ship.sizeV.x/2, yAdd, cz-battery.size/2);
			rangeL.localEulerAngles = new Vector3(0, -90 + battery.GetAngleOffset(), 0);
			rangeL.localScale = new Vector3(sc, 1, range);
			rangeIcon.localPosition = new Vector3(-20, yAdd, cz);
			rangeIcon2.localPosition = rangeIcon.localPosition + new Vector3(-11,0,0);
		}
	}

	/// <summary>
	/// While input is not locked, the open and use actions are handled and the method returns.
	/// While input is locked, only the close actions are handled. Both need the multiplayer match
	/// to be started when one exists. Buttons get a "Click" message so their own handlers run.
	/// </summary>
	public void UpdateKeyboard()
	{
		if (!LockGameInput.IsLockedInputKeys())
			if (!MultiplayerGame.instance || MultiplayerGame.instance.IsGameStarted())
			{
				if (KeyboardShortcuts.GetKeyDown(KbdShortcut.NextShip))
					ChangeShip(1);
				if (!Player.IsInBaseOrTown())
				{
					if (KeyboardShortcuts.GetKeyDown(KbdShortcut.ZoomOnOff))
						ZoomOnOff();
					if (KeyboardShortcuts.GetKeyDown(KbdShortcut.ThrowBarrel))
						ThrowBarrel();
					// While the batteries panel is collapsed, Fire opens it instead of firing.
					if (KeyboardShortcuts.GetKeyDown(KbdShortcut.Fire))
						if (showBatteriesButton && showBatteriesButton.activeInHierarchy)
							showBatteriesButton.SendMessage("Click");
						else
							FireAuto();
					if (KeyboardShortcuts.GetKeyDown(KbdShortcut.ShowHideBatteries))
						if (showBatteriesButton && showBatteriesButton.activeInHierarchy)
							showBatteriesButton.SendMessage("Click");
						else if (hideBatteriesButton && hideBatteriesButton.activeInHierarchy)
							hideBatteriesButton.SendMessage("Click");
					if (KeyboardShortcuts.GetKeyDown(KbdShortcut.FireMortar))
						FireMortar();
					if (KeyboardShortcuts.GetKeyDown(KbdShortcut.MoveMortar))
						MoveMortar();
					// Toggles between the two sides, and from bow or stern tries side 1 and then
					// side 0. selectActive is false, so a side without a battery is skipped rather
					// than replaced by another direction.
					if (KeyboardShortcuts.GetKeyDown(KbdShortcut.LeftRightBatteries))
						if (showBatteriesButton && showBatteriesButton.activeInHierarchy)
							showBatteriesButton.SendMessage("Click");
						else if (batteryDir != 1 && batteryDir != 0)
						{
							if (!SetBattery(1, false))
								SetBattery(0, false);
						}
						else if (batteryDir == 1)
							SetBattery(0, false);
						else if (batteryDir == 0)
							SetBattery(1, false);
					// Same toggle for bow (2) and stern (3).
					if (KeyboardShortcuts.GetKeyDown(KbdShortcut.FrontBackBatteries))
						if (showBatteriesButton && showBatteriesButton.activeInHierarchy)
							showBatteriesButton.SendMessage("Click");
						else if (batteryDir != 2 && batteryDir != 3)
						{
							if (!SetBattery(2, false))
								SetBattery(3, false);
						}
						else if (batteryDir == 2)
							SetBattery(3, false);
						else if (batteryDir == 3)
							SetBattery(2, false);
					if (KeyboardShortcuts.GetKeyDown(KbdShortcut.SelectBombs))
						SetAmmo(3);
					if (KeyboardShortcuts.GetKeyDown(KbdShortcut.SelectChainballs))
						SetAmmo(1);
					if (KeyboardShortcuts.GetKeyDown(KbdShortcut.SelectGrapeshots))
						SetAmmo(2);
					if (KeyboardShortcuts.GetKeyDown(KbdShortcut.SelectCannonballs))
						SetAmmo(0);
					if (KeyboardShortcuts.GetKeyDown(KbdShortcut.SelectDouble))
						SetDouble();
					if (KeyboardShortcuts.GetKeyDown(KbdShortcut.SetFrontSails))
						if (sailOnButton.activeInHierarchy)
							sailOnButton.SendMessage("Click");
						else if (sailOffButton.activeInHierarchy)
							sailOffButton.SendMessage("Click");
					if (KeyboardShortcuts.GetKeyDown(KbdShortcut.SetBackSails))
						if (sailOnBackButton.activeInHierarchy)
							sailOnBackButton.SendMessage("Click");
						else if (sailOffBackButton.activeInHierarchy)
							sailOffBackButton.SendMessage("Click");
				}
				// Opening the help screen hides the in-game UI; closing it shows the UI again.
				if (KeyboardShortcuts.GetKeyDown(KbdShortcut.KeyboardHelp) && keyboardHelpScreen)
					if (!keyboardHelpScreen.activeSelf)
					{
						IngameUI.Hide();
						Window_KeyboardCustomization.OnOpeningFromShortcut();
						keyboardHelpScreen.SetActive(true);
					}
					else
					{
						IngameUI.Show();
						keyboardHelpScreen.SetActive(false);
					}
				if (KeyboardShortcuts.GetKeyDown(KbdShortcut.ShowShipInfo) && showShipInfoButton && showShipInfoButton.activeInHierarchy)
					showShipInfoButton.SendMessage("Click");
				if (KeyboardShortcuts.GetKeyDown(KbdShortcut.ShowShipsList))
					if (showShipsManageButton && showShipsManageButton.activeInHierarchy)
						showShipsManageButton.SendMessage("Click");
					else if (showAIManageButton && showAIManageButton.activeInHierarchy)
						showAIManageButton.SendMessage("Click");
				if (KeyboardShortcuts.GetKeyDown(KbdShortcut.ShowCargoShop) && showCargoShopButton && showCargoShopButton.activeInHierarchy)
					showCargoShopButton.SendMessage("Click");
				if (KeyboardShortcuts.GetKeyDown(KbdShortcut.ShowMap) && showMapButton && showMapButton.activeInHierarchy)
				{
					GameObject anyMapButtonOn = null;
					for (int b = 0; b < mapOffButtons.Length; b++)
						if (mapOffButtons[b] && mapOffButtons[b].activeInHierarchy)
							anyMapButtonOn = mapOffButtons[b];
					if (!anyMapButtonOn)
						showMapButton.SendMessage("Click");
				}
				if (KeyboardShortcuts.GetKeyDown(KbdShortcut.ShowMultiplayerChat) && showKeyboardInputButton && showKeyboardInputButton.activeInHierarchy)
					showKeyboardInputButton.SendMessage("Click");
				return;
			}
		if (LockGameInput.IsLockedInputKeys())
			if (!MultiplayerGame.instance || MultiplayerGame.instance.IsGameStarted())
			{
				if (KeyboardShortcuts.GetKeyDown(KbdShortcut.KeyboardHelp) && keyboardHelpScreen && keyboardHelpScreen.activeSelf)
				{
					IngameUI.Show();
					keyboardHelpScreen.SetActive(false);
				}
				if (KeyboardShortcuts.GetKeyDown(KbdShortcut.ShowShipInfo))
					if (hideShipInfoButton1 && hideShipInfoButton1.activeInHierarchy)
						hideShipInfoButton1.SendMessage("Click");
					else if (hideShipInfoButton2 && hideShipInfoButton2.activeInHierarchy)
						hideShipInfoButton2.SendMessage("Click");
				if (KeyboardShortcuts.GetKeyDown(KbdShortcut.ShowShipsList))
					if (hideShipsManageButton && hideShipsManageButton.activeInHierarchy)
						hideShipsManageButton.SendMessage("Click");
					else if (hideAIManageButton && hideAIManageButton.activeInHierarchy)
						hideAIManageButton.SendMessage("Click");
				if (KeyboardShortcuts.GetKeyDown(KbdShortcut.ShowCargoShop))
					if (hideCargoShopButton1 && hideCargoShopButton1.activeInHierarchy)
						hideCargoShopButton1.SendMessage("Click");
					else if (hideCargoShopButton2 && hideCargoShopButton2.activeInHierarchy)
						hideCargoShopButton2.SendMessage("Click");
				if (KeyboardShortcuts.GetKeyDown(KbdShortcut.ShowMap) && hideMapButton && hideMapButton.activeInHierarchy)
					hideMapButton.SendMessage("Click");
			}
	}

	/// <summary>
	/// Does nothing until Start has finished and a ship is selected.
	/// </summary>
	public void Update()
	{
		if (!ready)
			return;
		if (!ship)
			return;
		int i;

		// Camera yaw minus ship yaw minus 45 goes onto the pivot's z, so the battery indicators
		// turn with the camera. The labels are then moved onto the indicators' world positions.
		float camAngle = CameraMovement.t.eulerAngles.y - ship.transform.eulerAngles.y - 45;
		Vector3 pivotAngles = batteryPivot.localEulerAngles;
		pivotAngles.z = camAngle;
		batteryPivot.localEulerAngles = pivotAngles;
		for (i = 0; i < 4; i++)
			batteryInfo[i].transform.position = batteryPos[i].position;

		// Show UI about wind.
		if (!Player.IsInBaseOrTown())
		{
			// deadAngleMeter
			float windShipCos = Vector3.Dot(Weather.windDir, -ship.transform.forward);
			float dABorder = ship.deadAngleCos;
			float dAAngle = ShipData.Get(ship.manifest.typeID).deadAngle;
			deadAngleMeter[2].position = ship.transform.position;
			Vector3 angles = deadAngleMeter[2].eulerAngles;
			angles.y = Weather.windAngle + 180;
			deadAngleMeter[2].eulerAngles = angles;
			if (windShipCos > dABorder - 0.3f)
			{
				deadAngleMeter[0].position = ship.transform.position;
				deadAngleMeter[1].position = ship.transform.position;
				angles = deadAngleMeter[0].eulerAngles;
				angles.y = Weather.windAngle + 180 + dAAngle;
				deadAngleMeter[0].eulerAngles = angles;
				angles = deadAngleMeter[1].eulerAngles;
				angles.y = Weather.windAngle + 180 - dAAngle;
				deadAngleMeter[1].eulerAngles = angles;
				deadAngleMaterial[0].SetColor("_TintColor", new
					Color(0.5f, 0, 0, windShipCos - dABorder + 0.3f));
			}
			else
				deadAngleMaterial[0].SetColor("_TintColor", new
					Color(0, 0, 0, 0));
		}

		if (battery)
		{
			// Battery is ready.
			if (battery.Ready())
			{
				rangeIcon.renderer.material.SetFloat("_progress", 0.02f);
				rangeIcon2.renderer.material.SetFloat("_progress", 0.02f);
				rangeR.renderer.material.SetColor("_TintColor", new Color(0.2f, 0.2f, 0.2f, 0.4f));
				rangeL.renderer.material.SetColor("_TintColor", new Color(0.2f, 0.2f, 0.2f, 0.4f));
				if (MUI_data.Get(eCheck.autofire))
					CheckAutoFire();
			}
			else // Battery is reloading.
			{
				rangeIcon.renderer.material.SetFloat("_progress", battery.LoadPercent()*1f+0.01f);
				rangeIcon2.renderer.material.SetFloat("_progress", battery.LoadPercent()*1f+0.01f);
				rangeR.renderer.material.SetColor("_TintColor", new Color(0.2f, 0.2f, 0.2f, 0.1f));
				rangeL.renderer.material.SetColor("_TintColor", new Color(0.2f, 0.2f, 0.2f, 0.1f));
			}
		}
		UpdateKeyboard();
		// Accelerometer x times 5 times the sensitivity is clamped to [-1, 1] and scaled by 40.
		// With x = 0.1 and sensitivity 1 this gives 0.5, so SternAdd(20).
		if (MUI_data.Get(eCheck.sternControl) && !LockGameInput.IsLockedInputKeys())
			if (!MultiplayerGame.instance || MultiplayerGame.instance.IsGameStarted())
				ship.SternAdd(40 * Mathf.Clamp(Input.acceleration.x * 5 * MUI_data.GetAccelerometerSensitivity(), -1, 1));
		// Show or hide SteeringWheel with sailsrootObject.
		if (sailsRootObject && sailsPosForWheelVisible && sailsPosForWheelInvisible)
			if (lastShowSteeringWheel != IsShowSteeringWheel())
			{
				lastShowSteeringWheel = IsShowSteeringWheel();
				if (lastShowSteeringWheel)
					sailsRootObject.transform.position = sailsPosForWheelVisible.transform.position;
				else
					sailsRootObject.transform.position = sailsPosForWheelInvisible.transform.position;
			}
	}

	/// <summary>
	/// The wheel is hidden only when a keyboard is available and the steering-wheel option is off.
	/// </summary>
	public bool IsShowSteeringWheel()
	{
		if (Platform.keyboardAvailable && !MUI_data.Get(eCheck.steeringWheel))
			return false;
		return true;
	}

	/// <summary>
	/// Only ever sets result to true; otherwise result is left as it is.
	/// </summary>
	public void GameCondition_IsShowSteeringWheel(GameConditionResult result)
	{
		if (IsShowSteeringWheel())
			result.result = true;
	}

	/// <summary>
	/// ThrowBarrel and ThrowOil share throwTime, so either action blocks both for one second.
	/// </summary>
	public void ThrowBarrel()
	{
		if (!ship)
			return;
		if (throwTime > Time.time)
			return;
		throwTime = Time.time + 1;
		ship.ThrowBarrel();
		UpdateAmmoText();
	}

	public void ThrowOil()
	{
		if (!ship)
			return;
		if (throwTime > Time.time)
			return;
		throwTime = Time.time + 1;
		ship.ThrowOil();
		UpdateAmmoText();
	}

	public void UseRum()
	{
		if (!ship)
			return;
		ship.UseRum();
		UpdateAmmoText();
	}

	public bool ZoomIsOn()
	{
		return CameraMovement.Spyglass();
	}

	/// <summary>
	/// Created on first use as a new GameObject. It is reparented whenever the selected ship
	/// changes, so it moves with that ship.
	/// </summary>
	public Transform Looker()
	{
		if (!looker)
			looker = new GameObject().transform;
		// Player's ship is selected, update parent.
		if (ship && looker.parent != ship.transform)
			looker.parent = ship.transform;
		return looker;
	}

	/// <summary>
	/// Earliest Time.time at which the next barrel or oil may be thrown.
	/// </summary>
	public float throwTime;
	private Transform looker;
	/// <summary>
	/// c and s are the parts of dir along the ship's forward and right. In battle mode, the larger
	/// of them picks the bow, stern or side battery in that direction, and the looker then eases
	/// toward the ship's head.
	/// </summary>
	public void UpdateLooker(Vector3 dir)
	{
		if (!ship)
			return;
		float c = Vector3.Dot(ship.transform.forward, dir);
		float s = Vector3.Dot(ship.transform.right, dir);
		bool battleMode = (!Player.IsInBaseOrTown() && ship.mode == eShipMode.guns);
		float wind = Vector3.Dot(ship.transform.right, Weather.windDir);
		// When the wind has a sideways part above 0.1 and the head sits on the side the wind
		// points to, the head's x is flipped to the other side.
		if (Mathf.Abs(wind) > 0.1f)
			if (wind * ship.head.localPosition.x > 0)
			{
				Vector3 headPos = ship.head.localPosition;
				headPos.x = headPos.x * -1;
				ship.head.localPosition = headPos;
			}
		Vector3 pos = ship.head.position;
		if (Mathf.Abs(c) > Mathf.Abs(s))
		{
			if (c > 0)
			{
				if (battleMode)
					if (batteryDir != 2)
						SetBattery(2);
			}
			else
			{
				if (battleMode)
					if (batteryDir != 3)
						SetBattery(3);
			}
		}
		else
		{
			if (s > 0)
			{
				if (battleMode)
					if (batteryDir != 0)
						SetBattery(0);
			}
			else
			{
				if (battleMode)
					if (batteryDir != 1)
						SetBattery(1);
			}
		}
		// Moves about 2·deltaTime of the remaining way each frame, which gives smooth following.
		Looker().position = Vector3.Lerp(Looker().position, pos, Time.deltaTime*2);
	}

	public static void UpdateLunetaLooker(Vector3 dir)
	{
		instance.LunetaLooker(dir);
	}
	
	/// <summary>
	/// Puts the looker on the ship's bounding box in the direction dir. Looking straight ahead
	/// gives 0.8·sizeV.z forward and 0.7·sizeV.y up.
	/// </summary>
	public void LunetaLooker(Vector3 dir)
	{
		Vector3 lookerOnShip = ship.transform.position;
		float forwardness = Vector3.Dot(ship.transform.forward, dir);
		float rightness = Vector3.Dot(ship.transform.right, dir);
		float ht = 0.9f * ship.sizeV.x;
		float hy = 0.7f * ship.sizeV.y;
		float hf = 0.8f * ship.sizeV.z;
		lookerOnShip += ship.transform.right * rightness * ht + 
				new Vector3(0, hy, 0) + ship.transform.forward * forwardness * hf;
		Looker().position = lookerOnShip;
	}

	public void ZoomOff()
	{
		if (ZoomIsOn() || zoomOnOffScreen[1].activeSelf)
			ZoomOnOff();
	}

	/// <summary>
	/// Turning on aims at the nearest ship found by FindShipForSpyglass, or along the flattened
	/// camera forward if there is none. zoomFrom is set to the looker before the looker is placed.
	/// The sea bottom is moved to -0.5 while zoomed and back to -4 after.
	/// </summary>
	public void ZoomOnOff()
	{
		if (!CameraMovement.Spyglass() && ship)
		{
			Message.ScopeOn();
			enemy = FindShipForSpyglass();
			Vector3 vf;
			if (enemy)
				vf = Vector3.Normalize(enemy.transform.position - ship.transform.position);
			else
			{
				vf = CameraMovement.t.forward;
				vf.y = 0;
			}
			CameraMovement.SpyglassOn();
			CameraMovement.SetSpyglassDir(vf);
			CameraMovement.zoomFrom = Looker();
			LunetaLooker(CameraMovement.GetSpyglassDir());
			zoomOnOffScreen[0].SetActive(false);
			zoomOnOffScreen[1].SetActive(true);
			SeaBottom.UpdateY(-0.5f);
		}
		else if (CameraMovement.Spyglass())
		{
			Message.ScopeOff();
			CameraMovement.SpyglassOff();
			zoomOnOffScreen[0].SetActive(true);
			zoomOnOffScreen[1].SetActive(false);
			SeaBottom.UpdateY(-4f);
		}
	}
	
	// Shoot as soon as possible, if auto-fire is turned on.
	public void CheckAutoFire()
	{
		if (ship.mode != eShipMode.guns)
			return;
		// Start battery reloading.
		if (ship.CanFire((batteryDirection)batteryDir))
			if (CastFire((batteryDirection)batteryDir))
				FireAuto();
	}

	/// <summary>
	/// Casts a sphere from just outside the hull, at 0.6 of the ship size plus the radius, along
	/// the battery direction for the selected battery's range. The radius is 2 for the sides and 1
	/// for bow and stern.
	/// </summary>
	public bool CastFire(batteryDirection d)
	{
		Vector3 dir = Vector3.zero;
		Vector3 startOffset = Vector3.zero;
		Vector3 pos = ship.transform.position;
		int radius = 2;
		if (d == batteryDirection.right)
		{
			dir = ship.transform.right;
			startOffset = ship.transform.right * (ship.sizeV.x * 0.6f + radius);
		}
		else if (d == batteryDirection.left)
		{
			dir = -ship.transform.right;
			startOffset = ship.transform.right * (ship.sizeV.x * -0.6f - radius);
		}
		else if (d == batteryDirection.front)
		{
			radius = 1;
			dir = ship.transform.forward;
			startOffset = ship.transform.forward * (ship.sizeV.z * 0.6f + radius);
		}
		else if (d == batteryDirection.back)
		{
			radius = 1;
			dir = -ship.transform.forward;
			startOffset = ship.transform.forward * (ship.sizeV.z * -0.6f - radius);
		}
		RaycastHit hit;
		if (Physics.SphereCast(pos + startOffset, radius, dir, out hit, battery.GetRange(), layerMask))
		{
			// A hit counts only when the collider's grandparent has a Ship component.
			if (hit.collider.transform.parent)
			if (hit.collider.transform.parent.parent)
			if (hit.collider.transform.parent.parent.GetComponent<Ship>())
			{
				Ship target = hit.collider.transform.parent.parent.GetComponent<Ship>();
				// In multiplayer the parties must also be enemies. Ships of the same party and
				// ships under a white flag are never targets.
				if (!MultiplayerGame.instance || MultiplayerGame.instance.ArePartiesEnemies(ship.party, target.party))
				if (target.party != ship.party && target.party != eParty.whiteFlag)
				{
					return true;
				}
			}
		}
		return false;
	}
}

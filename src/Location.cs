/*
 * Drives one map marker for a town, base, mission or multiplayer spot. When enabled, it uses
 * Player state to decide whether the marker shows and picks its icon from a shared material table.
 * When Click runs, it builds a translated description, sets up the shared map buttons and
 * registers itself as the next destination. Cargo picks for other areas come from arithmetic on
 * the area and the day, not from stored data. StartMission and StartMissionMulti load and spawn
 * the matching area prefab, and the static button references and icon table are shared by every
 * Location once loaded.
 */
using System;
using UnityEngine;

[Serializable]
public class Location : MonoBehaviour
{
	public string lName;
	private string description;
	public eLoc type;
	public eParty party;
	public eLocSize size;
	public int area;
	public bool premium;
	public bool hiddenTown;
	public eTask minTask;
	/// <summary>
	/// Holds the party to fall back to; RestoreOriginalParty copies it back into party after party
	/// has been overridden, for example by a conquered town showing the player.
	/// </summary>
	private eParty originalParty;
	private Mission mission;
	public static GameObject buttonStart;
	public static GameObject buttonSwitchToTown;
	public static GameObject buttonAttackTown;
	public static GameObject buttonNoAttackTown;
	public static GameObject buttonMulti;
	public static GameObject checkbox;
	public static Material[] icon;
	/// <summary>
	/// Set by PrepareDescription when the arrival hour falls before 4 or after 22, and read by
	/// Click; it only changes when the distance is above zero.
	/// </summary>
	private bool showOptimal;
	private bool noGo;

	public Location()
	{
		this.lName = "Town";
		this.description = string.Empty;
		this.size = eLocSize.random;
	}

	public virtual void Awake()
	{
		// Captured before anything else changes party, so RestoreOriginalParty returns to the
		// value set on the object.
		this.originalParty = this.party;
		if (this.size == eLocSize.random)
		{
			if (this.hiddenTown)
			{
				this.size = eLocSize.small;
			}
			else
			{
				// Alternates by area parity: area 7 gives size value 2, area 8 gives size value 1.
				this.size = (eLocSize)(1 + this.area % 2);
			}
		}
	}

	public virtual void ChangeTownParty(eParty p)
	{
		// The given party becomes the one to restore, even when a conquest keeps the player
		// showing instead.
		this.originalParty = p;
		if (Player.IsTownConquered(this.area))
		{
			this.party = eParty.player;
		}
		else
		{
			this.party = p;
		}
	}

	public virtual void RestoreOriginalParty()
	{
		this.party = this.originalParty;
	}

	public virtual void OnEnable()
	{
		// Treasure islands skip all visibility, icon and scale handling.
		if (this.type == eLoc.treasureIsland) return;
		// Loaded by whichever location is enabled first, then shared by all.
		if (Location.icon == null)
		{
			this.InitIconMaterial();
		}
		if (this.type == eLoc.town && Player.IsTownConquered(this.area))
		{
			this.party = eParty.player;
		}
		this.mission = null;
		if (this.type == eLoc.mission)
		{
			this.mission = Player.GetMissionMission(this.area);
		}
		// Checks run in order, so an undiscovered hidden town stays hidden and an escort job hides
		// mission markers before the show rules are tried. Towns show once Player.task reaches
		// minTask and, if premium, when premium towns are owned; bases show unless their area is
		// banned.
		if (this.hiddenTown && !Player.IsTownUncovered(this.area))
		{
			this.Hide();
		}
		else if (this.type == eLoc.mission && Player.job.Has() && Player.job.GetJobType() == eJob.escort)
		{
			this.Hide();
		}
		else if ((this.type == eLoc.mission && this.mission != null) || (this.type == eLoc.town && Player.task >= (int)this.minTask && (!this.premium || Player.special.HasPremiumTowns())) || (this.type == eLoc.@base && !Player.IsAreaBanned(this.area)) || this.type == eLoc.multiplayer)
		{
			this.Show();
		}
		else
		{
			this.Hide();
		}
		float scale = 0.25f;
		if (this.type == eLoc.mission)
		{
			scale = 0.3f;
		}
		this.transform.localScale = new Vector3(scale, scale, scale);
	}

	public virtual eParty GetParty()
	{
		// Areas up to maxBaseArea count as the player's whatever party is stored.
		if (Player.maxBaseArea < this.area)
		{
			return this.party;
		}
		return eParty.player;
	}

	public virtual eCargo GetExpensiveCargo()
	{
		int cargo;
		// The player's current area uses the picks stored on Player; other areas are computed.
		if (this.area == Player.area)
		{
			cargo = (int)Player.expensiveCargo;
		}
		else
		{
			int area = this.area + Player.day;
			if (area % 2 == 1)
			{
				// Odd sums always give cargo num; even sums pick from the price-change range.
				cargo = (int)eCargo.num;
			}
			else
			{
				// Divides by 2 plus area mod 4. Example: area 5 on day 3 sums to 8 (even), 8 / 3 =
				// 2, so the index is firstPriceChangeCargo + 2 % numPriceChangeCargo.
				area /= 2 + this.area % 4;
				cargo = (int)(Cargo.firstPriceChangeCargo + area % Cargo.numPriceChangeCargo);
			}
		}
		return (eCargo)cargo;
	}

	public virtual eCargo GetCheapCargo()
	{
		eCargo result;
		if (this.area == Player.area)
		{
			result = Player.cheapCargo;
		}
		else
		{
			// Example: area 2 on day 1 gives 7 (odd), 7 / 2 = 3, so the pick is
			// firstPriceChangeCargo + 3 % numPriceChangeCargo; even seeds give eCargo.num.
			int seed = this.area * 3 + Player.day;
			if (seed % 2 == 0)
			{
				result = eCargo.num;
			}
			else
			{
				seed /= 2;
				eCargo cargo = (eCargo)((int)Cargo.firstPriceChangeCargo + seed % Cargo.numPriceChangeCargo);
				// If the pick matches the event's expensive cargo, the next price-change cargo is
				// taken, wrapping at the end of the range.
				if (Cargo.GetEventExpensiveCargo() == cargo)
				{
					cargo = (eCargo)((int)Cargo.firstPriceChangeCargo + (seed + 1) % Cargo.numPriceChangeCargo);
				}
				result = cargo;
			}
		}
		return result;
	}

	public virtual void InitIconMaterial()
	{
		// Slots 0–7 hold mission kinds, 8–10 base states and 11–24 town flags. Show uses slot 11 +
		// (int)party for towns, so this order is tied to eParty's numbering, and only party values
		// 0–13 stay inside the 25 slots.
		Location.icon = new Material[25];
		Location.icon[0] = (Resources.Load("Area/UI_mapicon_mission_cargo") as Material);
		Location.icon[1] = (Resources.Load("Area/UI_mapicon_mission") as Material);
		Location.icon[2] = (Resources.Load("Area/UI_mapicon_mission_fight") as Material);
		Location.icon[3] = (Resources.Load("Area/UI_mapicon_mission_convoy") as Material);
		Location.icon[4] = (Resources.Load("Area/UI_mapicon_mission_smuggler") as Material);
		Location.icon[5] = (Resources.Load("Area/UI_mapicon_mission_help") as Material);
		Location.icon[6] = (Resources.Load("Area/UI_mapicon_mission_pirates") as Material);
		Location.icon[7] = (Resources.Load("Area/UI_mapicon_mission_taxship") as Material);
		Location.icon[8] = (Resources.Load("Area/UI_mapicon_base") as Material);
		Location.icon[9] = (Resources.Load("Area/UI_mapicon_wic") as Material);
		Location.icon[10] = (Resources.Load("Area/UI_mapicon_base_attack") as Material);
		Location.icon[11] = (Resources.Load("Area/UI_mapicon_town_player") as Material);
		Location.icon[11 + 1] = (Resources.Load("Area/UI_mapicon_town_british") as Material);
		Location.icon[11 + 2] = (Resources.Load("Area/UI_mapicon_town_spanish") as Material);
		Location.icon[11 + 3] = (Resources.Load("Area/UI_mapicon_town_french") as Material);
		Location.icon[11 + 4] = (Resources.Load("Area/UI_mapicon_town_danish") as Material);
		Location.icon[11 + 5] = (Resources.Load("Area/UI_mapicon_town_dutch") as Material);
		Location.icon[11 + 6] = (Resources.Load("Area/UI_mapicon_town_portugal") as Material);
		Location.icon[11 + 7] = (Resources.Load("Area/UI_mapicon_town_usa") as Material);
		Location.icon[11 + 8] = (Resources.Load("Area/UI_mapicon_town_haiti") as Material);
		Location.icon[11 + 9] = (Resources.Load("Area/UI_mapicon_town_venezuela") as Material);
		Location.icon[11 + 10] = (Resources.Load("Area/UI_mapicon_town_colombia") as Material);
		Location.icon[11 + 11] = (Resources.Load("Area/UI_mapicon_town_mexico") as Material);
		Location.icon[11 + 12] = (Resources.Load("Area/UI_mapicon_town_panama") as Material);
		Location.icon[11 + 13] = (Resources.Load("Area/UI_mapicon_town_dominican") as Material);
	}

	public virtual void Hide()
	{
		// Renderer and collider switch together, so a hidden marker also stops taking collider
		// hits; IsVisible reads only the renderer.
		base.renderer.enabled = false;
		((BoxCollider)base.GetComponent(typeof(BoxCollider))).enabled = false;
	}

	public virtual bool IsVisible()
	{
		return base.renderer.enabled;
	}

	public virtual void Show()
	{
		base.renderer.enabled = true;
		((BoxCollider)base.GetComponent(typeof(BoxCollider))).enabled = true;
		// A mission location with no mission keeps its current material.
		if (this.type == eLoc.mission)
		{
			if (this.mission != null)
			{
				if (this.mission.type == eMission.cargo)
				{
					base.renderer.material = Location.icon[0];
				}
				else if (this.mission.type == eMission.helpMerchant)
				{
					base.renderer.material = Location.icon[5];
				}
				else if (this.mission.type == eMission.killPirates)
				{
					base.renderer.material = Location.icon[6];
				}
				else if (this.mission.type == eMission.taxShip)
				{
					base.renderer.material = Location.icon[7];
				}
				else if (this.mission.type == eMission.intercept)
				{
					base.renderer.material = Location.icon[1];
				}
				else if (this.mission.type == eMission.smuggler)
				{
					base.renderer.material = Location.icon[4];
				}
				else if (this.mission.type == eMission.convoy)
				{
					base.renderer.material = Location.icon[3];
				}
				else
				{
					// Mission types not matched above fall back to slot 2.
					base.renderer.material = Location.icon[2];
				}
			}
		}
		else if (this.type == eLoc.town)
		{
			int iconIndex = 11;
			if (this.party == eParty.smugglers)
			{
				// Smuggler towns reuse the smuggler mission icon instead of a flag slot.
				iconIndex = 4;
			}
			else
			{
				iconIndex += (int)this.party;
			}
			base.renderer.material = Location.icon[iconIndex];
		}
		else if (this.type == eLoc.@base)
		{
			// An owned base that is not under siege gets slot 8; any other base gets slot 10 below
			// area 12 and slot 9 from area 12 up.
			if (this.area <= Player.maxBaseArea && this.area != Player.special.GetBaseUnderSiege())
			{
				base.renderer.material = Location.icon[8];
			}
			else if (this.area < 12)
			{
				base.renderer.material = Location.icon[10];
			}
			else
			{
				base.renderer.material = Location.icon[9];
			}
		}
	}

	public virtual bool In(int a)
	{
		return a == this.area;
	}

	public virtual Vector3 Pos()
	{
		// Returns the world position with z forced to 0.
		Vector3 position = this.transform.position;
		position.z = 0f;
		return position;
	}

	public virtual string GetName()
	{
		string result;
		// Area 267 gets a fixed translated name.
		if (this.area == 267)
		{
			result = Trl.Get("tFirstIslandName");
		}
		else
		{
			if (this.type == eLoc.mission)
			{
				// Mission names are regenerated from the area on every call and written back into
				// lName, which Click later shows.
				this.lName = LocationNameGenerator.Get(this.area);
			}
			result = this.lName;
		}
		return result;
	}

	public virtual void PrepareDescription()
	{
		// The description is rebuilt from scratch on each call; Click displays it right after.
		if (this.type == eLoc.mission)
		{
			this.lName = this.GetName();
			this.mission = Player.GetMissionMission(this.area);
			// With no mission, the marker is hidden and description keeps its old text.
			if (this.mission == null)
			{
				Debug.LogError("No mission for area");
				this.Hide();
				return;
			}
			this.description = this.mission.GetDescription();
		}
		else
		{
			this.description = string.Empty;
			if (this.type == eLoc.town)
			{
				Player.nextLocationParty = this.party;
				int townSize = (int)this.size;
				if (Trl.Has("tPort_" + this.party))
				{
					this.description = this.description + Trl.Get("tPort_" + this.party) + ", " + Trl.Get("tTownSize" + townSize) + "\n";
				}
				if (this.hiddenTown)
				{
					this.description += Trl.Get("tHiddenPort") + "\n";
				}
				// eCargo.num means there is no special ware, so the line is left out.
				if (this.GetExpensiveCargo() != eCargo.num)
				{
					this.description = this.description + "\n" + Trl.Get("tExpensiveWare") + "  " + Cargo.GetName(this.GetExpensiveCargo());
				}
				if (this.GetCheapCargo() != eCargo.num)
				{
					this.description = this.description + "\n" + Trl.Get("tCheapWare") + "  " + Cargo.GetName(this.GetCheapCargo());
				}
				if (!this.hiddenTown)
				{
					if (this.party != eParty.player)
					{
						this.description = this.description + "\n\n" + Trl.Get("tReputation") + ": " + Reputation.GetText(this.party);
					}
					// The fee goes on the reputation line and is added only for another party's
					// town in a different area when reputation is above the smuggler level. Fees
					// of 1, 2–4 and 5 or more each use their own translation key.
					if (this.party != eParty.player && this.area != Player.area && Player.GetReputation(this.party) > Reputation.smuggler)
					{
						int townFeeForCurrentFleet = Player.GetTownFeeForCurrentFleet(this.party);
						if (townFeeForCurrentFleet > 0)
						{
							if (townFeeForCurrentFleet == 1)
							{
								this.description = this.description + ":  1 " + Trl.Get("tcoin");
							}
							else if (townFeeForCurrentFleet < 5)
							{
								this.description = this.description + ":  " + townFeeForCurrentFleet + " " + Trl.Get("tcoins24");
							}
							else
							{
								this.description = this.description + ":  " + townFeeForCurrentFleet + " " + Trl.Get("tcoins");
							}
						}
					}
				}
			}
			if (this.type == eLoc.@base)
			{
				if (this.area > Player.maxBaseArea)
				{
					this.description = this.description + "\n" + Trl.Get("tMissionBase_" + this.area);
				}
				else if (this.area == Player.special.GetBaseUnderSiege())
				{
					this.description = this.description + "\n" + Trl.Get("tYourBaseUnderSiege");
				}
				else
				{
					this.description = this.description + "\n" + Trl.Get("tYourBase");
				}
			}
		}
		this.description += "\n";
		// Zero miles skips the whole distance, travel time and experience block.
		int miles = Map.GetDistanceInMiles(Player.area, this.area);
		if (miles > 0)
		{
			this.description = this.description + "\n" + Trl.Get("tDistance") + ":  " + miles + " " + Trl.Get("tMiles");
			int hours = Player.TripHours(miles);
			// Example: at hour 20, a 5-hour trip arrives at 25 % 24 = 1, which is before 4, so
			// showOptimal is set.
			int arrivalHour = (Player.hour + hours) % 24;
			if (arrivalHour < 4 || arrivalHour > 22)
			{
				this.showOptimal = true;
			}
			else
			{
				this.showOptimal = false;
			}
			// Towns, or any trip with comfort sailing on, add waiting time so arrival falls at
			// hour 9: arriving at 1 adds 8 hours and arriving at 23 adds 10. showOptimal was
			// already set from the unadjusted time.
			if (MUI_data.Get(eCheck.comfortSailing) || this.type == eLoc.town)
			{
				if (arrivalHour < 4)
				{
					hours = hours + 9 - arrivalHour;
				}
				else if (arrivalHour > 22)
				{
					hours = hours + 9 + 24 - arrivalHour;
				}
			}
			// One point per 40 miles plus one, capped at 8: 120 miles gives 4, and 280 miles or
			// more gives 8.
			int experience = Mathf.Min(8, 1 + miles / 40);
			// Example: 30 hours shows as 1 day and 6 hours.
			int days = hours / 24;
			hours %= 24;
			if (days > 0)
			{
				if (days == 1)
				{
					this.description = this.description + "\n" + Trl.Get("tTravelTime") + ":  " + days + " " + Trl.Get("tday");
				}
				else
				{
					this.description = this.description + "\n" + Trl.Get("tTravelTime") + ":  " + days + " " + Trl.Get("tDays");
				}
				// Hour counts above 4, from 2 to 4, and exactly 1 use different translation keys.
				if (hours > 4)
				{
					this.description = this.description + " " + hours + " " + Trl.Get("tHours");
				}
				else if (hours > 1)
				{
					this.description = this.description + " " + hours + " " + Trl.Get("tHours24");
				}
				else if (hours > 0)
				{
					this.description = this.description + " 1 " + Trl.Get("tHour");
				}
			}
			else if (hours > 4)
			{
				this.description = this.description + "\n" + Trl.Get("tTravelTime") + ":  " + hours + " " + Trl.Get("tHours");
			}
			else if (hours > 1)
			{
				this.description = this.description + "\n" + Trl.Get("tTravelTime") + ":  " + hours + " " + Trl.Get("tHours24");
			}
			else if (hours > 0)
			{
				this.description = this.description + "\n" + Trl.Get("tTravelTime") + ":  " + hours + " " + Trl.Get("tHour");
			}
			this.description = this.description + "\n" + Trl.Get("tExperience") + ": +" + experience;
		}
		if (this.type == eLoc.town || this.type == eLoc.@base)
		{
			// With no ships in the area, returning early only skips the ship list, since nothing
			// follows it.
			Manifest[] shipsManifestsInArea = Player.GetShipsManifestsInArea(this.area);
			if (shipsManifestsInArea == null || shipsManifestsInArea.Length < 1)
			{
				return;
			}
			this.description = this.description + "\n\n\n" + Trl.Get("tShips") + ": " + shipsManifestsInArea.Length;
			int i = 0;
			while (i < shipsManifestsInArea.Length)
			{
				this.description = this.description + "\n" + ShipData.GetTypeName(shipsManifestsInArea[i].typeID) + " - " + shipsManifestsInArea[i].myName;
				i++;
			}
		}
	}

	public virtual void Click()
	{
		// PrepareDescription must run before the description label below is filled.
		Map.activeLocation = this;
		this.PrepareDescription();
		// Each button is found by name once and cached in a static field for all locations.
		if (!Location.buttonStart)
		{
			Location.buttonStart = GameObject.Find("Button_SetSailPivot");
		}
		if (!Location.buttonSwitchToTown)
		{
			Location.buttonSwitchToTown = GameObject.Find("Button_SwitchToTown");
		}
		if (!Location.buttonAttackTown)
		{
			Location.buttonAttackTown = GameObject.Find("Button_AttackTown");
		}
		if (!Location.buttonNoAttackTown)
		{
			Location.buttonNoAttackTown = GameObject.Find("Button_NoAttackTown");
		}
		if (!Location.checkbox)
		{
			Location.checkbox = GameObject.Find("Checkbox_SailOptimal");
		}
		GameObject label = GameObject.Find("LocationDescription");
		if (label)
		{
			label.SendMessage("PrepareText", this.description);
		}
		label = GameObject.Find("LocationName");
		if (label)
		{
			((TextMesh)label.GetComponent(typeof(TextMesh))).text = this.lName;
		}
		// The checkbox shows only for non-town trips that arrive at night; town trip times already
		// include the wait until morning.
		Location.checkbox.SetActive(this.type != eLoc.town && this.showOptimal);
		// When the player is in a base or town and another area holds their ships, that area
		// offers a switch instead of an attack. The switch is withheld while a job is active, and
		// not offered at all for a base under siege.
		if (this.area != Player.area && Player.GetNumberOfShipsInArea(this.area) > 0 && Player.IsInBaseOrTown() && this.area != Player.special.GetBaseUnderSiege())
		{
			Location.buttonSwitchToTown.SetActive(!Player.job.Has());
			Location.buttonAttackTown.SetActive(false);
			Location.buttonNoAttackTown.SetActive(false);
		}
		else if (this.hiddenTown)
		{
			Location.buttonSwitchToTown.SetActive(false);
			Location.buttonAttackTown.SetActive(false);
			Location.buttonNoAttackTown.SetActive(false);
		}
		else
		{
			Location.buttonSwitchToTown.SetActive(false);
			// Attacks are possible only after task 18 and only on unconquered towns; exactly one
			// of the attack and no-attack buttons shows, depending on whether the fleet qualifies.
			Location.buttonAttackTown.SetActive(Player.task > 18 && this.type == eLoc.town && !Player.IsTownConquered(this.area) && Player.HaveFleetToAttackTown());
			Location.buttonNoAttackTown.SetActive(Player.task > 18 && this.type == eLoc.town && !Player.IsTownConquered(this.area) && !Player.HaveFleetToAttackTown());
		}
		// Towns of the player's home party never offer an attack, which overrides the choices
		// above.
		if (this.party == Player.homeParty)
		{
			Location.buttonAttackTown.SetActive(false);
			Location.buttonNoAttackTown.SetActive(false);
		}
		// The location is registered as the next destination before the sail button is decided.
		Player.SetNextLocation(this);
		if (Player.CanSailTo(this.area, this.party))
		{
			if (Location.buttonStart)
			{
				Location.buttonStart.SetActive(true);
			}
		}
		else if (Location.buttonStart)
		{
			Location.buttonStart.SetActive(false);
		}
	}

	public virtual void StartMissionMulti(int mType)
	{
		// If the prefab is missing, nothing is spawned.
		GameObject areaObject = (GameObject)Resources.Load("Area/Area_Multiplayer_" + mType);
		if (areaObject)
		{
			areaObject = (GameObject)UnityEngine.Object.Instantiate(areaObject, Vector3.zero, Quaternion.identity);
			if (this.type == eLoc.town)
			{
				// Towns rotate the area around y by area × 30 degrees, so area 5 turns it 150
				// degrees.
				areaObject.transform.Rotate(0f, this.area * 30, 0f);
			}
		}
	}

	public virtual void StartMission()
	{
		GameObject areaObject;
		// Hidden towns take priority over the type checks; mission locations fall to a per-area
		// prefab such as Area_12.
		if (this.hiddenTown)
		{
			areaObject = (GameObject)Resources.Load("Area/Area_Town_hidden");
		}
		else if (this.type == eLoc.town)
		{
			areaObject = (GameObject)Resources.Load("Area/Area_Town");
		}
		else if (this.type == eLoc.multiplayer)
		{
			areaObject = (GameObject)Resources.Load("Area/Area_Multiplayer");
		}
		else if (this.type == eLoc.@base)
		{
			areaObject = (GameObject)Resources.Load("Area/Area_base");
		}
		else
		{
			areaObject = (GameObject)Resources.Load("Area/Area_" + this.area);
		}
		// If the chosen prefab is missing, the generic mission area is used instead.
		if (!areaObject)
		{
			areaObject = (GameObject)Resources.Load("Area/Area_Mission");
		}
		if (areaObject)
		{
			areaObject = (GameObject)UnityEngine.Object.Instantiate(areaObject, Vector3.zero, Quaternion.identity);
		}
	}
}

/*
 * Repair panel for the controlled ship. Even text slots show the stock of wood, sail cloth,
 * cannons and repair kits, and odd slots show whether the matching action is available. ShowText
 * caches the ship and its manifest, which RepairHull, RepairSail and MountCannon reuse, so those
 * rely on ShowText having run on enable; RepairNow fetches the ship itself. Every action requires
 * hull and hullLeft of at least 1. Each also needs an upgrade or a kit, and all but MountCannon
 * are capped per ship in multiplayer. On success an action uses up one item and refreshes the
 * text.
 */
using System;
using UnityEngine;

[Serializable]
public class Window_RepairKit : MonoBehaviour
{
	public TextMesh[] text;

	private Manifest m;

	private Ship ship;

	public virtual void OnEnable()
	{
		ShowText();
	}

	public virtual void ShowText()
	{
		ship = ShipControl.GetShip();
		m = ship.manifest;
		text[0].text = m.hold.GetCount(eCargo.wood).ToString();
		text[2].text = m.hold.GetCount(eCargo.sailCloth).ToString();
		text[4].text = m.hold.GetCount(eCargo.cannon).ToString();
		text[6].text = Player.special.GetRepairKitCount().ToString();
		// The multiplayer limit message takes precedence over the upgrade status.
		if (MultiplayerGame.instance && ship.usedWoodCraft >= MultiplayerConfig.maxUsedRepairWoodCraft)
		{
			text[1].text = Trl.GetFormat("tRepairsWoodUsedLimitInMultiplayerGame", MultiplayerConfig.maxUsedRepairWoodCraft.ToString());
		}
		else if (Player.upgrade.Has(19))
		{
			text[1].text = Trl.Get("tRepairsWood");
		}
		else
		{
			text[1].text = Trl.Get("tRepairsWoodNo");
		}
		if (MultiplayerGame.instance && ship.usedSailCraft >= MultiplayerConfig.maxUsedRepairSailCraft)
		{
			text[3].text = Trl.GetFormat("tRepairsSailUsedLimitInMultiplayerGame", MultiplayerConfig.maxUsedRepairSailCraft.ToString());
		}
		else if (Player.upgrade.Has(20))
		{
			text[3].text = Trl.Get("tRepairsSail");
		}
		else
		{
			text[3].text = Trl.Get("tRepairsSailNo");
		}
		if (Player.upgrade.Has(21))
		{
			text[5].text = Trl.Get("tRepairsCannon");
		}
		else
		{
			text[5].text = Trl.Get("tRepairsCannonNo");
		}
		// The limit is checked first, then whether any kits remain.
		if (MultiplayerGame.instance && ship.usedRepairKits >= MultiplayerConfig.maxUsedRepairKits)
		{
			text[7].text = Trl.GetFormat("tRepairsRapairKitUsedLimitInMultiplayerGame", MultiplayerConfig.maxUsedRepairKits.ToString());
		}
		else if (Player.special.GetRepairKitCount() < 1)
		{
			text[7].text = Trl.Get("tRepairsRapairKitNo");
		}
		else
		{
			text[7].text = Trl.Get("tRepairsRapairKit");
		}
	}

	public virtual void RepairNow()
	{
		Ship ship = ShipControl.GetShip();
		if (ship.manifest.hull >= 1 && ship.manifest.hullLeft >= 1 && Player.special.GetRepairKitCount() >= 1 && (!MultiplayerGame.instance || ship.usedRepairKits < MultiplayerConfig.maxUsedRepairKits))
		{
			// Sum of two hull and two sail conditions; a kit is used only below 3.95. For example,
			// 1, 1, 1 and 0.9 sum to 3.9 and qualify, while four sides at 0.99 sum to 3.96 and do
			// not.
			float condition = ship.HullCondition(right: true) + ship.HullCondition(right: false) + ship.SailConditionFront() + ship.SailConditionBack();
			if (condition < 3.95f)
			{
				// The kit and usage counter are charged before the repairs are applied.
				Player.special.AddRepairKit(-1);
				ship.usedRepairKits++;
				if (MultiplayerGame.instance)
				{
					MultiplayerGame.instance.OnUsedRepairKit(ship);
				}
				// Large amounts on all four sides, used for a full repair.
				ship.RepairHull(left: true, 1000f);
				ship.RepairHull(left: false, 1000f);
				ship.RepairSail(back: true, 1000f);
				ship.RepairSail(back: false, 1000f);
				ShowText();
			}
		}
	}

	public virtual void RepairHull()
	{
		// Relies on ship and m set by ShowText.
		if (ship && Player.upgrade.Has(19) && m.hold.GetCount(eCargo.wood) >= 1 && ship.manifest.hull >= 1 && ship.manifest.hullLeft >= 1 && (!MultiplayerGame.instance || ship.usedWoodCraft < MultiplayerConfig.maxUsedRepairWoodCraft))
		{
			float frontCondition = ship.HullCondition(right: true);
			float backCondition = ship.HullCondition(right: false);
			// Wood is used only when at least one side is below 1.
			if (frontCondition < 1f || backCondition < 1f)
			{
				// Counts uses, not repaired points, against the multiplayer cap.
				ship.usedWoodCraft++;
				if (MultiplayerGame.instance)
				{
					MultiplayerGame.instance.OnUsedRepairWoodCraft(ship);
				}
				m.hold.Add(eCargo.wood, -1);
				// Five steps of 1 each go to whichever side is worse and below 1; a tie repairs
				// the front, and a step may do nothing.
				for (int i = 0; i < 5; i++)
				{
					frontCondition = ship.HullCondition(right: true);
					backCondition = ship.HullCondition(right: false);
					if (!(frontCondition > backCondition) && !(frontCondition >= 1f))
					{
						ship.RepairHull(left: false, 1f);
					}
					else if (!(backCondition >= frontCondition) && !(backCondition >= 1f))
					{
						ship.RepairHull(left: true, 1f);
					}
				}
				ShowText();
			}
		}
	}

	public virtual void RepairSail()
	{
		if (ship && Player.upgrade.Has(20) && m.hold.GetCount(eCargo.sailCloth) >= 1 && ship.manifest.hull >= 1 && ship.manifest.hullLeft >= 1 && (!MultiplayerGame.instance || ship.usedSailCraft < MultiplayerConfig.maxUsedRepairSailCraft))
		{
			float frontCondition = ship.SailConditionFront();
			float backCondition = ship.SailConditionBack();
			// Sail cloth is used only when at least one sail is below 1.
			if (frontCondition < 1f || backCondition < 1f)
			{
				// Like the wood counter, this counts uses toward the multiplayer cap.
				ship.usedSailCraft++;
				if (MultiplayerGame.instance)
				{
					MultiplayerGame.instance.OnUsedRepairSailCraft(ship);
				}
				m.hold.Add(eCargo.sailCloth, -1);
				for (int i = 0; i < 5; i++)
				{
					frontCondition = ship.SailConditionFront();
					backCondition = ship.SailConditionBack();
					// Same rule as hull repair: ties go to the front, and full sails get no step.
					if (!(frontCondition > backCondition) && !(frontCondition >= 1f))
					{
						ship.RepairSail(back: false, 1f);
					}
					else if (!(backCondition >= frontCondition) && !(backCondition >= 1f))
					{
						ship.RepairSail(back: true, 1f);
					}
				}
				ShowText();
			}
		}
	}

	public virtual void MountCannon()
	{
		if (ship && Player.upgrade.Has(21) && m.hold.GetCount(eCargo.cannon) >= 1 && ship.manifest.hull >= 1 && ship.manifest.hullLeft >= 1)
		{
			// Maximum gun count depends on the ship type's data and on upgrades 26 and 27.
			ShipDataElement shipDataElement = ShipData.Get(m.typeID);
			bool hasGunUpgrade1 = m.upgrade.Has(26);
			bool hasGunUpgrade2 = m.upgrade.Has(27);
			int totalGunsCount = m.GetTotalGunsCount();
			int maxGunsCount = shipDataElement.GetTotalGunsCount(hasGunUpgrade1, hasGunUpgrade2);
			// For example, 10 mounted of a 12 maximum allows one cannon to be restored for one
			// cannon from the hold; at 12 nothing is used.
			if (totalGunsCount < maxGunsCount)
			{
				ship.RepairCannons(1);
				m.hold.Add(eCargo.cannon, -1);
				ShowText();
			}
		}
	}

	public virtual void Main()
	{
	}
}

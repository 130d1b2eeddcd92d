/*
 * Drives a ship repair panel. It reads the selected ship's manifest and shows hull, sail and gun
 * counts with per-unit prices. Each repair button is enabled only when that part is below full and
 * the player can afford one unit. UpdateStatus sets the repair_hull, repair_sails and repair_guns
 * flags, and both the full-repair price and OnFullRepair read those flags, so UpdateStatus must
 * run first. Each single repair spends one price from the player's gold, fixes one unit and can
 * refresh the panel. The full repair loops the single repairs, then refunds a discount scaled by
 * the local shipyard's b_level.
 */
using System;
using Boo.Lang.Runtime;
using UnityEngine;

[Serializable]
public class Ship_UI_Repairs : MonoBehaviour
{
	public void Main()
	{
	}

	public TextMesh shipName;

	public TextMesh statusHull;

	public TextMesh statusWood;

	public GameObject buttonRepairHull;

	public TextMesh statusSail;

	public TextMesh statusSailcloth;

	public GameObject buttonRepairSails;

	public TextMesh statusGuns;

	public TextMesh statusCannons;

	public GameObject buttonRepairGuns;

	public TextMesh fullRepairPrice;

	public GameObject buttonFullRepair;

	/// <summary>
	/// Manifest of the ship being repaired, set through SetManifest and read by every repair
	/// method.
	/// </summary>
	private Manifest m;

	/// <summary>
	/// Set by UpdateStatus and read by CalcGoldForFullRepair and OnFullRepair, which also uses them
	/// as loop state.
	/// </summary>
	private bool repair_hull;

	private bool repair_sails;

	private bool repair_crew;

	private bool repair_guns;

	/// <summary>
	/// Discount for the last shown full-repair price; a value below 1 leaves the discount out of
	/// the label.
	/// </summary>
	private int discount;

	public virtual void OnEnable()
	{
		// Takes the currently controlled ship's manifest whenever the panel is shown.
		SetManifest(ShipControl.GetShip().manifest);
		UpdateStatus();
	}

	public virtual void SetManifest(Manifest mi)
	{
		m = mi;
		if (m == null)
		{
			shipName.text = string.Empty;
		}
		else
		{
			// Makes the manifest's ship the selected ship before the status is redrawn.
			ShipControl.SelectShip(m.ship);
			UpdateStatus();
		}
	}

	public virtual void UpdateStatus()
	{
		if (m == null)
			return;
		if (!m.ship)
			return;
		ShipDataElement shipData = ShipData.Get(m.typeID);
		bool upgradeLampBowspritLadder = m.upgrade.Has(Upgrade.LampsBowsprit);
		bool upgradeLampBowspritMainmastLadder = m.upgrade.Has(Upgrade.LampsBowspritMainmast);
		shipName.text = RuntimeServices.op_Addition(RuntimeServices.op_Addition(ShipData.GetTypeName(m.typeID), " "), m.myName);
		// Sums two HullCondition readings, one per flag value, and scales by 50, so readings of
		// 0.8 and 1.0 give 90; anything below 100 counts as repairable.
		int condition = (int)(50f * (m.ship.HullCondition(true) + m.ship.HullCondition(false)));
		int price = Cargo.hullRepairPrice;
		statusHull.text = RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(Trl.Get("tHull"), "  "), m.hull), "/"), m.hullLeft), "/"), ShipData.GetHull(m));

		// The price field shows the cost of one unit, not of the whole repair.
		statusWood.text = RuntimeServices.op_Addition(string.Empty, price);

		// Needs damage and enough gold for one unit only; the full-repair total can still exceed
		// the player's gold.
		repair_hull = condition < 100 && price <= Player.GetGold();

		buttonRepairHull.SendMessage("SetEnabled", repair_hull);
		condition = (int)(100f * m.ship.SailCondition());
		price = Cargo.sailRepairPrice;
		statusSail.text = RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(Trl.Get("tSail"), "  "), m.sail), "/"), m.sailBack), "/"), ShipData.GetSail(m));
		statusSailcloth.text = RuntimeServices.op_Addition(string.Empty, price);

		repair_sails = condition < 100 && price <= Player.GetGold();

		buttonRepairSails.SendMessage("SetEnabled", repair_sails);
		int totalGunsCount = m.GetTotalGunsCount();
		int maxGunsCount = shipData.GetTotalGunsCount(upgradeLampBowspritLadder, upgradeLampBowspritMainmastLadder);
		// Guns fitted as a percentage of the maximum for the type and its upgrades, with integer
		// division: 12 of 16 gives 75.
		condition = totalGunsCount * 100 / maxGunsCount;
		price = Cargo.cannonMountPrice;
		statusGuns.text = RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(Trl.Get("tGunsE"), "  "), totalGunsCount), "/"), maxGunsCount);

		statusCannons.text = RuntimeServices.op_Addition(string.Empty, price);

		repair_guns = condition < 100 && price <= Player.GetGold();

		buttonRepairGuns.SendMessage("SetEnabled", repair_guns);

		if (repair_hull || repair_sails || repair_crew || repair_guns)
		{
			// CalcGoldForFullRepair reads the three flags set just above, so it has to follow
			// them.
			int fullPrice = CalcGoldForFullRepair();
			discount = Discount(fullPrice);
			// A discount of 0 (no shipyard in this base, or a share that truncates to 0) shows the
			// plain price; otherwise the label reads price minus discount.
			if (discount < 1)
			{
				fullRepairPrice.text = RuntimeServices.op_Addition(RuntimeServices.op_Addition(Trl.Get("tFullRepairPrice"), ": "), fullPrice);
			}
			else
			{
				fullRepairPrice.text = RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(Trl.Get("tFullRepairPrice"), ": "), fullPrice), " - "), discount);
			}
		}
		else
		{
			fullRepairPrice.text = string.Empty;
		}

		buttonFullRepair.SendMessage("SetEnabled", (repair_hull || repair_sails || repair_crew || repair_guns));
    }

	public virtual int Discount(int price)
	{
		Manifest shipyardManifestInThisBase = Player.GetShipyardManifestInThisBase();
		// Integer share of price in tenths of b_level, truncated: price 250 with b_level 2 gives
		// 50. With no shipyard in this base the result is 0.
		return (shipyardManifestInThisBase != null) ? (price * shipyardManifestInThisBase.b_level / 10) : 0;
	}

	public virtual void OnRepairHull()
	{
		RepairHull(true);
	}

	/// <summary>
	/// Returns false without charging when there is no ship, when both hull counters are at the
	/// maximum, or when one unit is unaffordable; OnFullRepair's loop relies on that result.
	/// </summary>
	public virtual bool RepairHull(bool updateS)
	{
		if (!m.ship)
		{
			return false;
		}

		if (m.hull >= ShipData.GetHull(m) && m.hullLeft >= ShipData.GetHull(m))
		{
			return false;
		}

		int hullRepairPrice = Cargo.hullRepairPrice;

		if (hullRepairPrice <= Player.GetGold())
		{
			Player.AddGold(-hullRepairPrice);
		}
		else
		{
			return false;
		}

		// Repairs whichever hull counter is lower, using the true side when they are equal, so
		// repeated calls raise both counters in turn.
		if (m.hull < m.hullLeft)
		{
			m.ship.RepairHull(false, 1);
		}
		else
		{
			m.ship.RepairHull(true, 1);
		}

		Player.RaiseChangesCounter();

		// OnFullRepair passes false to skip redrawing after each unit, then redraws once at the
		// end.
		if (updateS)
		{
			UpdateStatus();
		}

		return true;
	}

	public virtual void OnRepairSails()
	{
		RepairSails(true);
	}

	/// <summary>
	/// Works like RepairHull, but on the sail and sailBack counters at the sail price.
	/// </summary>
	public virtual bool RepairSails(bool updateS)
	{
		if (!m.ship)
		{
			return false;
		}

		if (m.sail >= ShipData.GetSail(m) && m.sailBack >= ShipData.GetSail(m))
		{
			return false;
		}

		int sailRepairPrice = Cargo.sailRepairPrice;

		if (sailRepairPrice <= Player.GetGold())
		{
			Player.AddGold(-sailRepairPrice);
		}
		else
		{
			return false;
		}

		if (m.sail < m.sailBack)
		{
			m.ship.RepairSail(false, 1);
		}
		else
		{
			m.ship.RepairSail(true, 1);
		}

		Player.RaiseChangesCounter();

		if (updateS)
		{
			UpdateStatus();
		}

		return true;
	}

	public virtual void OnRepairGuns()
	{
		RepairGuns(true);
	}

	/// <summary>
	/// Adds one cannon per call until the count reaches the maximum for the type and its upgrades.
	/// </summary>
	public virtual bool RepairGuns(bool updateS)
	{
		if (!m.ship)
		{
			return false;
		}

		bool upgradeLampsBowspritLadder = m.upgrade.Has(Upgrade.LampsBowsprit);
		bool upgradeLampsBowspritMainmastLadder = m.upgrade.Has(Upgrade.LampsBowspritMainmast);
		ShipDataElement shipData = ShipData.Get(m.typeID);

		if (m.GetTotalGunsCount() >= shipData.GetTotalGunsCount(upgradeLampsBowspritLadder, upgradeLampsBowspritMainmastLadder))
		{
			return false;
		}

		int cannonMountPrice = Cargo.cannonMountPrice;

		if (cannonMountPrice <= Player.GetGold())
		{
			Player.AddGold(-cannonMountPrice);
		}
		else
		{
			return false;
		}

		m.ship.RepairCannons(1);

		Player.RaiseChangesCounter();

		if (updateS)
		{
			UpdateStatus();
		}

		return true;
	}

	public virtual int CalcGoldForFullRepair()
	{
		int total = 0;
		int units;

		if (repair_hull)
		{
			// Counts the missing units on each counter, rounded up: with a maximum of 20, hull at
			// 17.5 and hullLeft at 20, this gives 3 + 0 = 3 units.
			units = (int)(Mathf.Ceil(ShipData.GetHull(m) - m.hull) + Mathf.Ceil(ShipData.GetHull(m) - m.hullLeft));

			if (units > 0)
			{
				total += Cargo.hullRepairPrice * units;
			}
		}

		if (repair_sails)
		{
			units = (int)(Mathf.Ceil(ShipData.GetSail(m) - m.sail) + Mathf.Ceil(ShipData.GetSail(m) - m.sailBack));

			if (units > 0)
			{
				total += Cargo.sailRepairPrice * units;
			}
		}

		if (repair_guns)
		{
			bool upgradeLampsBowspritLadder = m.upgrade.Has(Upgrade.LampsBowsprit);
			bool upgradeLampsBowspritMainmastLadder = m.upgrade.Has(Upgrade.LampsBowspritMainmast);
			units = (int)Mathf.Ceil(ShipData.Get(m.typeID).GetTotalGunsCount(upgradeLampsBowspritLadder, upgradeLampsBowspritMainmastLadder) - m.GetTotalGunsCount());

			if (units > 0)
			{
				total += Cargo.cannonMountPrice * units;
			}
		}

		return total;
	}

	/// <summary>
	/// Each repair charges its full price, then the discount is paid back on what was bought, so
	/// the whole job costs the discounted total shown.
	/// </summary>
	public virtual void OnFullRepair()
	{		
		// Caps the number of passes; each pass repairs at most one unit of each kind.
		int attemptsLeft = 10000;

		int goldBefore = Player.GetGold();

		while (attemptsLeft > 0)
		{
			if (repair_hull)
			{
				// The flag takes the result, so a part drops out once it is full or no longer
				// affordable.
				repair_hull = RepairHull(false);
			}

			if (repair_sails)
			{
				repair_sails = RepairSails(false);
			}

			if (repair_guns)
			{
				repair_guns = RepairGuns(false);
			}

			attemptsLeft--;

			if (!repair_hull && !repair_sails && !repair_guns)
			{
				break;
			}
		}

		// Refunds the discount on the gold actually spent: spending 300 with b_level 2 returns 60.
		Player.AddGold(Discount(goldBefore - Player.GetGold()));

		if (Player.GetGold() < 0)
		{
			Player.SetGold(0);
		}

		Player.RaiseChangesCounter();
		UpdateStatus();
	}
}

/*
 * Holds one job offer or active job for the player. Generate picks a kind from the current day and
 * player state, then fills in the destination, start area, price and either cargo or ship. Check
 * is then called with a TextMesh to settle the job when the player reaches an area. Settling pays
 * gold or changes reputation, writes a localized message and calls Clear, which sets type back to
 * none so Has and GetArea report no job. GetText and GetLocationText turn the stored job into
 * localized text.
 */
using UnityEngine;

[System.Serializable]
public class Job
{
	/// <summary>
	/// The kind of job. eJob.none means no job, and every Check and GetText branch chooses its path
	/// from this value.
	/// </summary>
	eJob type = eJob.none;
	int area;
	public int startArea;
	public int price;
	public eCargo cargo = eCargo.rum;
	public int ship;
	public eParty party;

	public virtual void Generate()
	{
		// Freelancers use day % 4, so r never reaches 4 and they never get attack-town jobs; other
		// parties cycle through five values. Any branch whose upgrade, nation or level condition
		// fails falls through to cargo.
		int r = Player.day % 4;
		if(Player.homeParty != eParty.freelancer) r = Player.day % 5;
		
		if(Player.homeParty != eParty.freelancer) party = Player.homeParty;
		else party = Map.GetLocation(Player.area).party;
	
		if(Player.upgrade.Has(17) && r == 0) GeneratePassenger();
		else if(Player.upgrade.Has(26) && r == 1) GenerateSmuggle();
		else if(Party.IsNation(party) && Player.GetLevel() > 5 && r == 2) GenerateEscort();
		else if(r == 4) GenerateAttackTown();
		else GenerateCargo();
	}

	public virtual void GeneratePassenger()
	{
		type = eJob.passenger;
		area = Map.GetJobTown(Player.area);
		startArea = Player.area;
		// Distance is capped at 500 miles and divided with integer division. For example, 320
		// miles gives 10 + 20 = 30 coins and 500 or more gives 41, each then multiplied by
		// FerryPriceMul.
		int dist = Mathf.Min(500,Map.GetDistanceInMiles(Player.area,area));
		price = (int)((10 + (int)(dist/16))*Player.FerryPriceMul());
	}

	public virtual void GenerateEscort()
	{
		type = eJob.escort;
		area = Map.GetJobTown(Player.area);
		startArea = Player.area;
		// Seeding with the day makes every escort generated on the same day pick the same ship.
		// The old seed is restored afterwards so other random draws keep their own sequence.
		var oldSeed = Random.seed;
		Random.seed = Player.day;
		ship = ShipData.GetCivilShip(Player.maxMap);
		Random.seed = oldSeed;
		price = 50 + ShipData.GetPortFee(ship) * 50;
	}

	public virtual void GenerateCargo()
	{
		type = eJob.cargo;
		area = Map.GetJobTown(Player.area);
		startArea = Player.area;
		// Cargo cycles through ten consecutive eCargo values starting at 4, one per day.
		cargo = (eCargo)(4 + Player.day % 10);
		price = Cargo.SellPriceJob((int)cargo);
	}

	public virtual void GenerateAttackTown()
	{
		type = eJob.attackTown;
		area = Map.GetJobAttackTown(Player.area);
		startArea = Player.area;
		// A negative area means no town to attack was found. GenerateCargo then overwrites type,
		// area and price.
		if(area < 0)
		{
			GenerateCargo();
			return;
		}
		price = 1500;
	}

	public virtual void GenerateSmuggle()
	{
		// Reuses the cargo destination and goods, then replaces the type and price with the
		// smuggler values.
		GenerateCargo();
		type = eJob.smuggle;
		price = Cargo.SellPriceSmuggler((int)cargo);
	}
	
	public virtual bool Check(TextMesh text)
	{
		if(type == eJob.passenger) return CheckPassenger(text);
		if(type == eJob.escort) return CheckEscort(text);
		if(type == eJob.attackTown) return CheckAttackTown(text);
		if(type == eJob.cargo || type == eJob.smuggle) return CheckCargo(text);
		return false;
	}

	public virtual bool CheckPassenger(TextMesh text)
	{
		// Reaching the destination pays. Stopping at any other area below 200 that is not the
		// start cancels the job with a reputation loss. Otherwise the job stays open and false is
		// returned.
		if(Player.area == area)
		{
			Player.AddGold(price);
			Player.AddReputationPassenger(1);
			Clear();
			text.text = Trl.Get("tPassengerPaid")+" "+price+" "+Trl.Get("tcoins");
			return true;
		}
		else if(Player.area < 200 && Player.area != startArea)
		{
			text.text = Trl.Get("tPassengerLeft");
			Player.AddReputationPassenger(-1);
			Clear();
			return true;
		}
		return false;
	}

	public virtual bool CheckEscort(TextMesh text)
	{
		if(Player.area == area)
		{
			Player.AddGold(price);
			text.text = Trl.GetFormat("tJobEscortEndOK","" + price);
			Player.AddReputation(5,party);
			Clear();
			return true;
		}
		else if(Player.area < 200 && Player.area != startArea)
		{
			text.text = Trl.Get("tJobEscortWrongPort");
			Player.AddReputation(-2,party);
			Clear();
			return true;
		}
		return false;
	}

	public virtual bool CheckAttackTown(TextMesh text)
	{
		// Any check of an attack-town job ends it at once with the wrong-port message and no
		// payment.
		text.text = Trl.Get("tJobAttackTownWrongPort");
		Clear();
		return true;
	}

	public virtual bool CheckCargo(TextMesh text)
	{
		if(Player.area == area)
		{
			// Pay is per unit removed from all ships: price 30 with 4 units pays 120. If nothing
			// is delivered, the job still ends, unpaid.
			int n = Player.ClearCargoInAllShips(cargo);
			if(n < 1) text.text = Trl.Get("tJobCargoNoCargo");
			else
			{
				Player.AddGold(price*n);
				text.text = Trl.GetFormat("tJobCargoDelivered","" + (price*n));
			}
			Clear();
			return true;
		}
		else if(Player.area < 200 && Player.area != startArea)
		{
			text.text = Trl.Get("tJobCargoWrongPort");
			Clear();
			return true;
		}
		return false;
	}


	public virtual void Clear()
	{
		type = eJob.none;
	}

	public virtual bool Has()
	{
		if(type == eJob.none) return false;
		return true;
	}

	public virtual int GetArea()
	{
		if(!Has()) return -1;
		return area;
	}

	public virtual eJob GetJobType()
	{
		return type;
	}

	public virtual string GetLocationText()
	{
		if(type == eJob.passenger) return "\n"+Trl.Get("tPassengerTrip")+"\n"+price+" "+Trl.Get("tcoins");
		if(type == eJob.cargo || type == eJob.smuggle) return "\n"+Trl.GetFormat("tCargoTrip",Cargo.GetName(cargo));
		if(type == eJob.escort) return "\n"+Trl.GetFormat("tEscortTrip",ShipData.GetTypeName(ship));
		if(type == eJob.attackTown) return "\n"+Trl.Get("tJobAttackTown");
		return "";
	}

	public virtual string GetText()
	{
		if(type == eJob.passenger) return GetTextPassenger();
		if(type == eJob.cargo) return GetTextCargo();
		if(type == eJob.escort) return GetTextEscort();
		if(type == eJob.attackTown) return GetTextAttackTown();
		if(type == eJob.smuggle) return GetTextSmuggle();
		return Trl.Get("tJobNoJob");
	}
	
	public virtual string GetTextPassenger()
	{
		// The area number selects the text variants; for example, area 23 uses Start3, Pay1 and
		// Destination1.
		var t = Trl.Get("tMissionPassengerStart"+(area%10));
		t += " "+Trl.Get("tMissionPassengerPay"+(area%2))+" "+price+" "+Trl.Get("tcoins");
		t += " "+Trl.Get("tMissionPassengerDestination"+(area%2))+" "+Map.GetLocationName(area)+".";
		t += "\n\n"+Trl.Get("tMissionPassengerTakeTrip");
		return t;
	}

	public virtual string GetTextCargo()
	{
		return Trl.GetFormat("tJobCargoStart",Map.GetLocationName(area),
			Cargo.GetName(cargo),""+price);
	}

	public virtual string GetTextAttackTown()
	{
		return Trl.GetFormat("tJobAttackTownStart",
			Map.GetLocationName(area),""+price);
	}

	public virtual string GetTextSmuggle()
	{
		return Trl.GetFormat("tJobSmuggleStart",Map.GetLocationName(area),
			Cargo.GetName(cargo),""+price);
	}

	public virtual string GetTextEscort()
	{
		return Trl.GetFormat("tJobEscortStart",Map.GetLocationName(area),
			ShipData.GetTypeName(ship),""+price);
	}
}

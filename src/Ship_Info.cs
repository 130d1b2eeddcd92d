using UnityEngine;

/// <summary>
/// Number texts for a ship's manifest as the ship lists show them: current / maximum, the two
/// hull sides and the two sail sectors added up.
/// </summary>
public static class Ship_Info
{
	public static string HullTextNum(Manifest m)
	{
		return (m.hull + m.hullLeft) + "/" + ShipData.GetHull(m) * 2;
	}

	public static string SailTextNum(Manifest m)
	{
		return (m.sail + m.sailBack) + "/" + ShipData.GetSail(m) * 2;
	}

	public static string CrewTextNum(Manifest m)
	{
		return m.crew + "/" + ShipData.GetCrew(m);
	}

	public static string GunsTextNum(Manifest m)
	{
		return m.GetTotalGunsCount() + "/" + ShipData.Get(m.typeID).GetTotalGunsCount(m.upgrade.Has(26), m.upgrade.Has(27));
	}

	public static string CargoTextNum(Manifest m)
	{
		return m.hold.GetTotalWeight() + "/" + m.hold.GetSize();
	}

	public static string CrewText(Manifest m)
	{
		return Trl.Get("tCrew") + "  " + CrewTextNum(m);
	}
}

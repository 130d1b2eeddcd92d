using UnityEngine;

/// <summary>
/// One ship type record of the ship table (Resources/Data/ShipData.txt), returned by ShipData.Get.
/// </summary>
[System.Serializable]
public class ShipDataElement : UnityEngine.Object
{
	public int id;
	public eShipType type;
	public eShipPurpose purpose;
	public int hull;
	public int sail;
	public int crew;
	public int minCrew;
	public int maintanenceCrew;
	public int cargo;
	public int[] guns = new int[4];
	public Vector3 speed;
	public float steamSpeed;
	public float deadAngle;
	public int portFee;
	public int buildPrice;
	public bool[] upgrades = new bool[(int)eUpgrade.num];

	/// <summary>
	/// Mounted guns of a battery (0 right, 1 left, 2 front, 3 back).
	/// </summary>
	public virtual int GetGuns(int battery)
	{
		return guns[battery];
	}

	/// <summary>
	/// Gun places of a battery; every place starts with a gun, so it equals GetGuns.
	/// </summary>
	public virtual int GetGunsCount(int battery)
	{
		return guns[battery];
	}

	/// <summary>
	/// Side guns plus the front and back batteries when the ship has them.
	/// </summary>
	public virtual int GetTotalGunsCount(bool front, bool back)
	{
		return guns[0] + guns[1] + (front ? guns[2] : 0) + (back ? guns[3] : 0);
	}

	public virtual bool HasUpgrade(eUpgrade u)
	{
		return upgrades[(int)u];
	}

	public virtual int GetBuildPrice()
	{
		return buildPrice;
	}

	public virtual float GetDeadAngle(Manifest m)
	{
		return deadAngle;
	}

	public virtual float GetDeadAngleCos(Manifest m)
	{
		return Mathf.Cos(GetDeadAngle(m) * Mathf.Deg2Rad);
	}
}

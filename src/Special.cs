using UnityEngine;

/// <summary>
/// Player-wide special values, one per eSpecial: repair kits, bought unlocks, rules version, the
/// besieged base (-1 none), the treasure map number and the chosen flag. Saved as one word of
/// ","-separated numbers in eSpecial order.
/// </summary>
[System.Serializable]
public class Special
{
	private int[] v = new int[(int)eSpecial.num];

	public virtual void Init()
	{
		for (int i = 0; i < v.Length; i++) v[i] = 0;
		v[(int)eSpecial.baseUnderSiege] = -1;
	}

	public virtual string GetSaveString()
	{
		return string.Join(",", v);
	}

	/// <summary>
	/// A shorter word (older save) keeps the values after it as they are.
	/// </summary>
	public virtual void LoadFromString(string s)
	{
		string[] w = s.Split(',');
		for (int i = 0; i < w.Length && i < v.Length; i++)
		{
			int n;
			if (int.TryParse(w[i], out n)) v[i] = n;
		}
	}

	public virtual int GetRepairKitCount() { return v[(int)eSpecial.repairKit]; }
	public virtual void SetRepairKitCount(int count) { v[(int)eSpecial.repairKit] = Mathf.Max(0, count); }
	public virtual void AddRepairKit(int count) { SetRepairKitCount(GetRepairKitCount() + count); }

	public virtual bool HasPremiumTowns() { return v[(int)eSpecial.premiumTowns] > 0; }
	public virtual void SetPremiumTowns() { v[(int)eSpecial.premiumTowns] = 1; }
	public virtual bool HasPremiumHouses() { return v[(int)eSpecial.premiumHouses] > 0; }
	public virtual void SetPremiumHouses() { v[(int)eSpecial.premiumHouses] = 1; }
	public virtual bool HasRemovedAds() { return v[(int)eSpecial.removedAds] > 0; }
	public virtual void SetRemovedAds() { v[(int)eSpecial.removedAds] = 1; }
	public virtual bool HasBaseFort() { return v[(int)eSpecial.baseFort] > 0; }
	public virtual void SetBaseFort() { v[(int)eSpecial.baseFort] = 1; }
	public virtual bool HasPremiumCustomization() { return v[(int)eSpecial.premiumCustomization] > 0; }
	public virtual void SetPremiumCustomization() { v[(int)eSpecial.premiumCustomization] = 1; }

	public virtual int GetGameRulesVersion() { return v[(int)eSpecial.gameRulesVersion]; }
	public virtual void SetGameRulesVersion(int ver) { v[(int)eSpecial.gameRulesVersion] = ver; }

	public virtual int GetBaseUnderSiege() { return v[(int)eSpecial.baseUnderSiege]; }
	public virtual void SetBaseUnderSiege(int area) { v[(int)eSpecial.baseUnderSiege] = area; }
	public virtual void ClearBaseUnderSiege() { v[(int)eSpecial.baseUnderSiege] = -1; }

	public virtual int GetTreasureMap() { return v[(int)eSpecial.treasureMap]; }
	public virtual void SetTreasureMap(int map) { v[(int)eSpecial.treasureMap] = map; }

	public virtual int GetFlag() { return v[(int)eSpecial.flag]; }
	public virtual void SetFlag(int flag) { v[(int)eSpecial.flag] = flag; }
}

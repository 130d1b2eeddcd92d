using UnityEngine;

/// <summary>
/// A set of numbered upgrades (eUpgrade ids 1-29), kept as bits of one int. The same class holds the
/// player's captured pirate flags: flag n (a pirate eParty, pirate1 .. lastPirate) is bit n - pirate1.
/// The save string is that int in decimal.
/// </summary>
[System.Serializable]
public class Upgrade
{
	public const int LampsBowsprit = 26;
	public const int LampsBowspritMainmast = 27;

	private int bits;

	public virtual void Init()
	{
		bits = 0;
	}

	public virtual bool Has(int id)
	{
		return id >= 0 && id < 31 && (bits & (1 << id)) != 0;
	}

	public virtual void Add(int id)
	{
		if (id >= 0 && id < 31) bits |= 1 << id;
	}

	public virtual bool HasFlag(int flag)
	{
		return Has(flag - (int)eParty.pirate1);
	}

	public virtual void AddFlag(int flag)
	{
		Add(flag - (int)eParty.pirate1);
	}

	public virtual int Count()
	{
		int n = 0;
		for (int i = 0; i < 31; i++) if (Has(i)) n++;
		return n;
	}

	public virtual string GetSaveString()
	{
		return "" + bits;
	}

	/// <summary>
	/// A word that is not a number leaves the set empty.
	/// </summary>
	public virtual void LoadFromString(string s)
	{
		if (!int.TryParse(s, out bits)) bits = 0;
	}
}

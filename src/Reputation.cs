using UnityEngine;

/// <summary>
/// Reputation ranks on the 0-1 scale of Player.GetReputation. Below smuggler a nation's ports are
/// closed and its patrols hunt the player; up to sailor its port fees are doubled; above merchant
/// there is no fee; above nobleMerchant the player is a noble merchant there.
/// </summary>
public static class Reputation
{
	public static float smuggler = 0.2f;
	public static float sailor = 0.4f;
	public static float merchant = 0.6f;
	public static float nobleMerchant = 0.8f;

	/// <summary>
	/// Name of the player's rank with a party.
	/// </summary>
	public static string GetText(eParty p)
	{
		float r = Player.GetReputation(p);
		if (r < smuggler) return Trl.Get("tReputationEnemy");
		if (r <= sailor) return Trl.Get("tReputationSmuggler");
		if (r <= merchant) return Trl.Get("tReputationSailor");
		if (r <= nobleMerchant) return Trl.Get("tReputationMerchant");
		return Trl.Get("tReputationNobleMerchant");
	}
}

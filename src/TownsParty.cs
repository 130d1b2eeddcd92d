/// <summary>
/// Town ownership on the map: a conquered town shows the player's party, any other its own.
/// </summary>
public static class TownsParty
{
	public static void UpdateParty(Location l)
	{
		if (Player.IsTownConquered(l.area)) l.party = eParty.player;
		else l.RestoreOriginalParty();
	}
}

/// <summary>
/// Anti-cheat switches: the multiplayer value checks run only while a match is on.
/// </summary>
public static class AntiCheat
{
	private static bool initialized;
	private static bool multiplayer;

	public static void Initialize()
	{
		initialized = true;
	}

	public static void OnStartMultiplayer()
	{
		multiplayer = true;
	}

	public static void OnEndMultiplayer()
	{
		multiplayer = false;
	}

	public static bool IsCheckMultiplayerCheating()
	{
		return multiplayer;
	}
}

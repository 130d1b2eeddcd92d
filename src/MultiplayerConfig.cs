using UnityEngine;

/// <summary>
/// Multiplayer settings: player counts and game types offered, name rules, maps, repair limits,
/// ship tier matching, packet rates and the networking library setup.
/// </summary>
public static class MultiplayerConfig
{
	// Players counts offered for a match; the last one is the most (Party.netPlayersNum is 4). Even only:
	// the screens show a PvP match as two equal teams.
	public static int[] playersCount = new int[] { 2, 4 };
	public static int defaultPlayersCount = 2;
	// AI ships in a PvE match, by the index of the players count above.
	public static int[] aiEnemiesPvECount = new int[] { 3, 5 };

	public static eMultiGameType[] gameTypes = new eMultiGameType[] { eMultiGameType.eMultiGameTypePvP, eMultiGameType.eMultiGameTypePvE };
	public static eMultiGameType defaultGameType = eMultiGameType.eMultiGameTypePvP;

	public static int minNameLength = 3;
	public static int maxNameLength = 16;
	// Allowed besides ASCII letters and digits.
	public static string allowedCharactersInNames = "_-";

	// Maps are Area/Area_Multiplayer_<map>; useTestMap >= 0 forces one.
	public static int minMap = 1;
	public static int maxMap = 3;
	public static int useTestMap = -1;

	public static int shipsTierAllowedDifference = 1;

	public static int maxUsedRepairKits = 3;
	public static int maxUsedRepairWoodCraft = 3;
	public static int maxUsedRepairSailCraft = 3;

	// Seconds between packets.
	public static float positionPacketSendFrequency = 0.1f;
	public static float sendGamePacketsRatio = 0.2f;
	public static float sendReceivedDamageRatio = 0.5f;

	public static float outsideAllowedAreaMaxTimeSec = 10f;
	public static int getMaxSessionsFromMaster = 20;
	public static bool addDebugAmmo = false;

	const int netGameVersion = 1;
	static readonly int[] chatRoomPorts = new int[] { 1 };

	/// <summary>
	/// In PvE all players are one team against the AI; in PvP they are split into two teams.
	/// </summary>
	public static bool IsPlayersInOneTeamGameType(eMultiGameType t)
	{
		return t == eMultiGameType.eMultiGameTypePvE;
	}

	public static void SetupHomeNetConfig()
	{
		HomeNet.NetConfig.gameVersion = netGameVersion;
		HomeNet.NetConfig.chatRoomPorts = (int[])chatRoomPorts.Clone();
	}
}

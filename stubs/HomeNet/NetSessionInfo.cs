// stand-in for the HomeNet networking library (in-process)
namespace HomeNet
{
	public class NetSessionInfo
	{
		public string[] customParams = new string[0];
		public byte maxPlayersCount;
		public byte playersCount;
		public string hostAddress = "";
		public uint masterServerSessionID;
		public uint masterServerSessionKey;

		// Key of the session in the in-process hub, and the version of the game that created it.
		internal int hubID;
		internal int gameVersion;

		internal NetSessionInfo Copy()
		{
			NetSessionInfo c = (NetSessionInfo)MemberwiseClone();
			c.customParams = customParams == null ? null : (string[])customParams.Clone();
			return c;
		}
	}
}

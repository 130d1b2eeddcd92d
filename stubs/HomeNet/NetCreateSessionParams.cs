// stand-in for the HomeNet networking library (sessions and chat carried between the games of this machine)
namespace HomeNet
{
	public class NetCreateSessionParams
	{
		public NetSessionInfo sessionInfo = new NetSessionInfo();
		public bool broadcastSessionOnLAN;
		public bool getPublicAddress;
		public bool openUPnP;
		public bool registerOnMasterServer;
		public string localPlayerName;
		public uint localPlayerAccountUID;
	}
}

// stand-in for the HomeNet networking library (in-process)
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

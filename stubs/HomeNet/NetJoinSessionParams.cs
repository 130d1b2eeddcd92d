// stand-in for the HomeNet networking library (sessions and chat carried between the games of this machine)
namespace HomeNet
{
	public class NetJoinSessionParams
	{
		public NetSessionInfo sessionInfo;
		public bool getPublicAddress;
		public bool openUPnP;
		public string localPlayerName;
		public uint localPlayerAccountUID;

		public NetJoinSessionParams(NetSessionInfo info)
		{
			sessionInfo = info;
		}
	}
}

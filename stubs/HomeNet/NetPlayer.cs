// stand-in for the HomeNet networking library (sessions and chat carried between the games of this machine)
namespace HomeNet
{
	public class NetPlayer
	{
		private short playerID;

		internal NetPlayer(short id)
		{
			playerID = id;
		}

		public short GetPlayerID()
		{
			return playerID;
		}
	}
}

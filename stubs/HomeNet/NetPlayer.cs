// stand-in for the HomeNet networking library (in-process)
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

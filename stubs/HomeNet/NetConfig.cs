// stand-in for the HomeNet networking library (in-process)
namespace HomeNet
{
	public static class NetConfig
	{
		// Chat rooms are told apart by port only; nothing is opened on the machine.
		public static int[] chatRoomPorts = new int[] { 0 };
		// A created session carries this version; listings skip sessions of another version and report the difference.
		public static int gameVersion = 1;
	}
}

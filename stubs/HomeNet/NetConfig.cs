// stand-in for the HomeNet networking library (sessions and chat carried between the games of this machine)
using System;

namespace HomeNet
{
	public static class NetConfig
	{
		// Chat rooms are told apart by port only; nothing is opened on the machine for them.
		public static int[] chatRoomPorts = new int[] { 0 };
		// A created session carries this version; listings skip sessions of another version and report the difference.
		public static int gameVersion = 1;
		// The stand-in's own setting (HOMENET_HUB): where the hub that carries sessions, lists, packets and chat
		// between games listens, as "address:port". The first game that needs it serves it there when it is on
		// this machine and nothing listens on it yet.
		public static string hubAddress = string.IsNullOrEmpty(Environment.GetEnvironmentVariable("HOMENET_HUB"))
			? "127.0.0.1:8766" : Environment.GetEnvironmentVariable("HOMENET_HUB");
	}
}

// stand-in for the HomeNet networking library (sessions and chat carried between the games of this machine)
using System.IO;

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

		// Key of the session in the hub, and the version of the game that created it.
		internal int hubID;
		internal int gameVersion;

		internal NetSessionInfo Copy()
		{
			NetSessionInfo c = (NetSessionInfo)MemberwiseClone();
			c.customParams = customParams == null ? null : (string[])customParams.Clone();
			return c;
		}

		internal void Write(BinaryWriter w)
		{
			w.Write(customParams == null ? -1 : customParams.Length);
			if (customParams != null)
				foreach (string p in customParams)
					w.Write(p ?? "");
			w.Write(maxPlayersCount);
			w.Write(playersCount);
			w.Write(hostAddress ?? "");
			w.Write(masterServerSessionID);
			w.Write(masterServerSessionKey);
			w.Write(hubID);
			w.Write(gameVersion);
		}

		internal static NetSessionInfo Read(BinaryReader r)
		{
			NetSessionInfo info = new NetSessionInfo();
			int n = r.ReadInt32();
			info.customParams = n < 0 ? null : new string[n];
			for (int i = 0; i < n; i++)
				info.customParams[i] = r.ReadString();
			info.maxPlayersCount = r.ReadByte();
			info.playersCount = r.ReadByte();
			info.hostAddress = r.ReadString();
			info.masterServerSessionID = r.ReadUInt32();
			info.masterServerSessionKey = r.ReadUInt32();
			info.hubID = r.ReadInt32();
			info.gameVersion = r.ReadInt32();
			return info;
		}
	}
}

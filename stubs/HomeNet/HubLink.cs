// stand-in for the HomeNet networking library (sessions and chat carried between the games of this machine)
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;

namespace HomeNet
{
	// What a peer asks the hub; each request has a reply, so the hub has done it when the call returns.
	internal enum HubOp : byte { Poll, Create, Join, Leave, Send, Close, Migrate, ListMaster, ListLAN, JoinChat, LeaveChat, Chat }

	// What the hub keeps for a peer until its next Poll.
	internal enum HubEvent : byte { Packet, Joined, Disconnected, Migrated, Dropped, ChatPlayers, Chat }

	// One peer's connection to the hub at NetConfig.hubAddress: requests written as length-prefixed frames, each
	// answered by one frame.
	internal class HubLink
	{
		private TcpClient client;
		private NetworkStream stream;

		// Connects to the hub, serving it first in this process when it is on this machine and no one does;
		// null when it cannot be reached.
		public static HubLink Open()
		{
			string address = NetConfig.hubAddress;
			int colon = address.LastIndexOf(':');
			IPEndPoint at = new IPEndPoint(IPAddress.Parse(address.Substring(0, colon)), int.Parse(address.Substring(colon + 1)));
			for (int attempt = 0; attempt < 2; attempt++)
			{
				TcpClient c = new TcpClient(at.AddressFamily);
				c.NoDelay = true;
				try
				{
					c.Connect(at);
					return new HubLink { client = c, stream = c.GetStream() };
				}
				catch (SocketException)
				{
					c.Close();
					if (attempt > 0 || !IPAddress.IsLoopback(at.Address))
						break;
					NetHub.Serve(at);
				}
			}
			return null;
		}

		// The reply to one request, or null when the hub is gone.
		public BinaryReader Call(HubOp op, Action<BinaryWriter> args)
		{
			MemoryStream request = new MemoryStream();
			BinaryWriter w = new BinaryWriter(request);
			w.Write((byte)op);
			if (args != null)
				args(w);
			try
			{
				WriteFrame(stream, request.ToArray());
				byte[] reply = ReadFrame(stream);
				return reply == null ? null : new BinaryReader(new MemoryStream(reply));
			}
			catch (Exception e) when (e is IOException || e is SocketException || e is ObjectDisposedException)
			{
				return null;
			}
		}

		public void Close()
		{
			client.Close();
		}

		internal static void WriteFrame(Stream s, byte[] body)
		{
			byte[] frame = new byte[body.Length + 4];
			BitConverter.GetBytes(body.Length).CopyTo(frame, 0);
			body.CopyTo(frame, 4);
			s.Write(frame, 0, frame.Length);
		}

		// The next frame, or null at the end of the stream.
		internal static byte[] ReadFrame(Stream s)
		{
			byte[] length = new byte[4];
			if (!ReadAll(s, length))
				return null;
			byte[] body = new byte[BitConverter.ToInt32(length, 0)];
			return ReadAll(s, body) ? body : null;
		}

		private static bool ReadAll(Stream s, byte[] buffer)
		{
			for (int read = 0, n; read < buffer.Length; read += n)
				if ((n = s.Read(buffer, read, buffer.Length - read)) == 0)
					return false;
			return true;
		}
	}
}

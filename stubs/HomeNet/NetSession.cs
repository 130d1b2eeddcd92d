// stand-in for the HomeNet networking library (sessions and chat carried between the games of this machine)
using System.IO;

namespace HomeNet
{
	// One peer's membership in a session of the hub. Packets reach the other members' Networking on their
	// next Update, reliably and in send order.
	public class NetSession
	{
		internal Networking peer;
		internal NetSessionInfo info;
		internal short localID = -1;
		internal short hostID = -1;
		internal bool connected;
		internal bool destroying;

		internal NetSession(Networking owner, NetSessionInfo sessionInfo)
		{
			peer = owner;
			info = sessionInfo;
		}

		public NetSessionInfo GetSessionInfo()
		{
			return info;
		}

		public NetPlayer GetLocalPlayer()
		{
			return new NetPlayer(localID);
		}

		public NetPlayer GetServerPlayer()
		{
			return connected ? new NetPlayer(hostID) : null;
		}

		public bool IsServer()
		{
			return connected && hostID == localID;
		}

		public bool IsConnected()
		{
			return connected;
		}

		public bool IsAnyDestroying()
		{
			return destroying || peer.destroying;
		}

		public void Destroy()
		{
			Leave(SessionDestroyCause.user_exit_game);
		}

		public void DisableNewPlayers()
		{
			if (IsServer())
				peer.Call(HubOp.Close, w => { w.Write(info.hubID); w.Write(localID); });
		}

		public void EnableHostMigration()
		{
			if (IsServer())
				peer.Call(HubOp.Migrate, w => { w.Write(info.hubID); w.Write(localID); });
		}

		public void SendR(SendTarget target, short packetType)
		{
			Send((sbyte)target, -1, packetType, null, 0);
		}

		public void SendR(SendTarget target, short packetType, NetByteStream stream)
		{
			Send((sbyte)target, -1, packetType, stream, 0);
		}

		public void SendR(short playerID, short packetType, NetByteStream stream)
		{
			Send(-1, playerID, packetType, stream, 0);
		}

		public void SendUO(SendTarget target, short packetType, NetByteStream stream)
		{
			Send((sbyte)target, -1, packetType, stream, 1);
		}

		private void Send(sbyte target, short playerID, short packetType, NetByteStream stream, sbyte channel)
		{
			if (!connected)
				return;
			byte[] data = stream != null ? stream.GetBytes() : new byte[0];
			peer.Call(HubOp.Send, w =>
			{
				w.Write(info.hubID);
				w.Write(localID);
				w.Write(target);
				w.Write(playerID);
				w.Write(channel);
				w.Write(packetType);
				w.Write(data.Length);
				w.Write(data);
			});
		}

		// Runs on the joining peer's next Update after JoinSession.
		internal void CompleteJoin()
		{
			if (destroying)
				return;
			BinaryReader r = peer.Call(HubOp.Join, w => w.Write(info.hubID));
			if (r == null || !r.ReadBoolean())
			{
				SessionDestroyCause cause = r == null ? SessionDestroyCause.failed_connection : (SessionDestroyCause)r.ReadByte();
				peer.Log(DebugLevel.WARNING, cause == SessionDestroyCause.kick_out ? "session refused the player" : "session not found");
				Drop(cause);
				return;
			}
			localID = r.ReadInt16();
			hostID = r.ReadInt16();
			info = NetSessionInfo.Read(r);
			connected = true;
			peer.Log(DebugLevel.INFO, "joined session as player " + localID);
			peer.RaiseJoinSessionCompleted(this);
		}

		// The local peer leaves: the others learn it on their next Update, with othersCause.
		internal void Leave(SessionDestroyCause othersCause)
		{
			if (destroying)
				return;
			destroying = true;
			if (connected)
				peer.Call(HubOp.Leave, w => { w.Write(info.hubID); w.Write(localID); w.Write((byte)othersCause); });
			connected = false;
			peer.sessions.Remove(this);
			peer.RaiseDestroyedSession(this, SessionDestroyCause.user_call);
		}

		// The session ends for this peer without its asking.
		internal void Drop(SessionDestroyCause cause)
		{
			if (destroying)
				return;
			destroying = true;
			connected = false;
			peer.sessions.Remove(this);
			peer.Log(DebugLevel.WARNING, "session destroyed: " + cause);
			peer.RaiseDestroyedSession(this, cause);
		}
	}
}

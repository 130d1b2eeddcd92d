// stand-in for the HomeNet networking library (in-process)
using System.Collections.Generic;

namespace HomeNet
{
	// One peer's membership in a session. Packets reach the other members' Networking on their next
	// Update, reliably and in send order.
	public class NetSession
	{
		internal Networking peer;
		internal NetHub.Session hub;
		internal NetSessionInfo joinInfo;
		internal short localID = -1;
		internal bool connected;
		internal bool destroying;

		internal NetSession(Networking owner)
		{
			peer = owner;
		}

		public NetSessionInfo GetSessionInfo()
		{
			return hub != null ? hub.info : joinInfo;
		}

		public NetPlayer GetLocalPlayer()
		{
			return new NetPlayer(localID);
		}

		public NetPlayer GetServerPlayer()
		{
			return connected ? new NetPlayer(hub.hostID) : null;
		}

		public bool IsServer()
		{
			return connected && hub.hostID == localID;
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
				hub.closed = true;
		}

		public void EnableHostMigration()
		{
			if (IsServer())
				hub.hostMigration = true;
		}

		public void SendR(SendTarget target, short packetType)
		{
			Send(Recipients(target), packetType, null, 0);
		}

		public void SendR(SendTarget target, short packetType, NetByteStream stream)
		{
			Send(Recipients(target), packetType, stream, 0);
		}

		public void SendR(short playerID, short packetType, NetByteStream stream)
		{
			List<NetSession> to = new List<NetSession>();
			NetSession m = connected ? hub.Member(playerID) : null;
			if (m != null)
				to.Add(m);
			Send(to, packetType, stream, 0);
		}

		public void SendUO(SendTarget target, short packetType, NetByteStream stream)
		{
			Send(Recipients(target), packetType, stream, 1);
		}

		private List<NetSession> Recipients(SendTarget target)
		{
			List<NetSession> to = new List<NetSession>();
			if (!connected)
				return to;
			foreach (NetSession m in hub.members)
			{
				if ((target == SendTarget.Everybody && m != this) || target == SendTarget.ClientOnly ||
					(target == SendTarget.Sender && m.localID == hub.hostID))
					to.Add(m);
			}
			return to;
		}

		private void Send(List<NetSession> to, short packetType, NetByteStream stream, sbyte channel)
		{
			byte[] data = stream != null ? stream.GetBytes() : new byte[0];
			short from = localID;
			foreach (NetSession m in to)
			{
				NetSession r = m;
				byte[] copy = (byte[])data.Clone();
				r.peer.Post(() => { if (r.connected) r.peer.RaiseReceivePacket(r, from, channel, packetType, copy); });
			}
		}

		// Runs on the joining peer's next Update after JoinSession.
		internal void CompleteJoin()
		{
			if (destroying)
				return;
			NetHub.Session s = NetHub.Find(joinInfo != null ? joinInfo.hubID : 0);
			if (s == null || !s.AcceptsPlayers())
			{
				peer.Log(DebugLevel.WARNING, s == null ? "session not found" : "session refused the player");
				Drop(s == null ? SessionDestroyCause.failed_connection : SessionDestroyCause.kick_out);
				return;
			}
			hub = s;
			localID = s.nextPlayerID++;
			s.members.Add(this);
			s.info.playersCount = (byte)s.members.Count;
			connected = true;
			peer.Log(DebugLevel.INFO, "joined session as player " + localID);
			short id = localID;
			foreach (NetSession m in s.members)
			{
				NetSession r = m;
				if (r != this)
					r.peer.Post(() => { if (r.connected) r.peer.RaisePlayerJoined(r, id); });
			}
			peer.RaiseJoinSessionCompleted(this);
		}

		// The local peer leaves: the others learn it on their next Update, with othersCause.
		internal void Leave(SessionDestroyCause othersCause)
		{
			if (destroying)
				return;
			destroying = true;
			connected = false;
			if (hub != null && hub.members.Remove(this))
			{
				hub.info.playersCount = (byte)hub.members.Count;
				short leftID = localID;
				if (leftID != hub.hostID)
				{
					foreach (NetSession m in hub.members)
						PostDisconnected(m, leftID, othersCause);
				}
				else if (hub.hostMigration && hub.members.Count > 0)
				{
					short newHost = hub.members[0].localID;
					foreach (NetSession m in hub.members)
						if (m.localID < newHost)
							newHost = m.localID;
					hub.hostID = newHost;
					peer.Log(DebugLevel.INFO, "host migrated to player " + newHost);
					foreach (NetSession m in hub.members)
					{
						NetSession r = m;
						r.peer.Post(() => { if (r.connected) r.peer.RaiseHostMigrated(r, newHost); });
						PostDisconnected(r, leftID, othersCause);
					}
				}
				else
				{
					NetHub.Unregister(hub);
					foreach (NetSession m in hub.members)
					{
						NetSession r = m;
						r.peer.Post(() => r.Drop(SessionDestroyCause.lost_connection));
					}
					hub.members.Clear();
				}
			}
			peer.sessions.Remove(this);
			peer.RaiseDestroyedSession(this, SessionDestroyCause.user_call);
		}

		private static void PostDisconnected(NetSession r, short playerID, SessionDestroyCause cause)
		{
			r.peer.Post(() => { if (r.connected) r.peer.RaisePlayerDisconnected(r, playerID, cause); });
		}

		// The session ends for this peer without its asking.
		private void Drop(SessionDestroyCause cause)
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

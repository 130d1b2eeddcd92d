// stand-in for the HomeNet networking library (sessions and chat carried between the games of this machine)
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;

namespace HomeNet
{
	// The hub: every session and chat room of the peers connected to it, with the master-server list and the
	// LAN broadcast answered from them. The first game that needs it serves it on 127.0.0.1; each peer, of that
	// game or another, is one connection whose events wait here until the peer polls on its Update. A peer whose
	// connection ends (its game quit) leaves its sessions as a lost connection.
	internal class NetHub
	{
		private class Peer
		{
			public MemoryStream events = new MemoryStream();
			public int eventCount;
		}

		private class Member
		{
			public Peer peer;
			public short id;
		}

		private class Session
		{
			public NetSessionInfo info;
			public bool onMasterServer;
			public bool onLAN;
			public bool closed;
			public bool hostMigration;
			public short hostID;
			public short nextPlayerID = 1;
			public List<Member> members = new List<Member>();

			public bool AcceptsPlayers()
			{
				return !closed && members.Count > 0 && (info.maxPlayersCount == 0 || members.Count < info.maxPlayersCount);
			}
		}

		private class ChatMember
		{
			public Peer peer;
			public uint accountID;
			public string name;
		}

		private List<Session> sessions = new List<Session>();
		private Dictionary<int, List<ChatMember>> chatRooms = new Dictionary<int, List<ChatMember>>();
		private int lastHubID;
		private uint lastMasterServerID;
		private Random keys = new Random();

		// Listens at the address unless something already does.
		public static void Serve(IPEndPoint at)
		{
			TcpListener listener = new TcpListener(at);
			try
			{
				listener.Start();
			}
			catch (SocketException)
			{
				return;
			}
			NetHub hub = new NetHub();
			Task.Run(async () =>
			{
				while (true)
				{
					TcpClient c = await listener.AcceptTcpClientAsync();
					c.NoDelay = true;
					_ = Task.Run(() => hub.Connection(c));
				}
			});
		}

		private void Connection(TcpClient c)
		{
			Peer me = new Peer();
			try
			{
				Stream s = c.GetStream();
				byte[] request;
				while ((request = HubLink.ReadFrame(s)) != null)
				{
					BinaryReader r = new BinaryReader(new MemoryStream(request));
					MemoryStream reply = new MemoryStream();
					lock (this)
						Handle(me, (HubOp)r.ReadByte(), r, new BinaryWriter(reply));
					HubLink.WriteFrame(s, reply.ToArray());
				}
			}
			catch (Exception e) when (e is IOException || e is SocketException || e is ObjectDisposedException)
			{
			}
			lock (this)
			{
				foreach (Session s in sessions.ToArray())
					foreach (Member m in s.members.ToArray())
						if (m.peer == me)
							Leave(s, m, SessionDestroyCause.lost_connection);
				foreach (int port in new List<int>(chatRooms.Keys))
					LeaveChat(port, me);
			}
			c.Close();
		}

		private void Handle(Peer me, HubOp op, BinaryReader r, BinaryWriter w)
		{
			switch (op)
			{
			case HubOp.Poll:
				w.Write(me.eventCount);
				me.events.WriteTo(w.BaseStream);
				me.events.SetLength(0);
				me.eventCount = 0;
				break;
			case HubOp.Create:
				Session created = new Session();
				created.info = NetSessionInfo.Read(r);
				created.onMasterServer = r.ReadBoolean();
				created.onLAN = r.ReadBoolean();
				created.info.hubID = ++lastHubID;
				if (created.onMasterServer)
				{
					created.info.masterServerSessionID = ++lastMasterServerID;
					created.info.masterServerSessionKey = (uint)keys.Next(1, int.MaxValue);
				}
				created.hostID = created.nextPlayerID++;
				created.members.Add(new Member { peer = me, id = created.hostID });
				created.info.playersCount = 1;
				sessions.Add(created);
				created.info.Write(w);
				w.Write(created.hostID);
				break;
			case HubOp.Join:
				Session joined = Find(r.ReadInt32());
				if (joined == null || !joined.AcceptsPlayers())
				{
					w.Write(false);
					w.Write((byte)(joined == null ? SessionDestroyCause.failed_connection : SessionDestroyCause.kick_out));
					break;
				}
				Member member = new Member { peer = me, id = joined.nextPlayerID++ };
				foreach (Member m in joined.members)
					Post(joined, m, HubEvent.Joined, e => e.Write(member.id));
				joined.members.Add(member);
				joined.info.playersCount = (byte)joined.members.Count;
				w.Write(true);
				w.Write(member.id);
				w.Write(joined.hostID);
				joined.info.Write(w);
				break;
			case HubOp.Leave:
				Session left = Find(r.ReadInt32());
				short leftID = r.ReadInt16();
				Member leaving = left == null ? null : left.members.Find(m => m.id == leftID);
				if (leaving != null)
					Leave(left, leaving, (SessionDestroyCause)r.ReadByte());
				break;
			case HubOp.Send:
				Send(Find(r.ReadInt32()), r);
				break;
			case HubOp.Close:
			case HubOp.Migrate:
				Session own = Find(r.ReadInt32());
				if (own != null && own.hostID == r.ReadInt16())
				{
					if (op == HubOp.Close)
						own.closed = true;
					else
						own.hostMigration = true;
				}
				break;
			case HubOp.ListMaster:
				ListMasterServer(r.ReadString(), r.ReadUInt32(), r.ReadByte(), r.ReadInt32(), w);
				break;
			case HubOp.ListLAN:
				List<Session> lan = sessions.FindAll(s => s.onLAN && s.AcceptsPlayers());
				w.Write(lan.Count);
				foreach (Session s in lan)
					s.info.Write(w);
				break;
			case HubOp.JoinChat:
				int port = r.ReadInt32();
				List<ChatMember> room;
				if (!chatRooms.TryGetValue(port, out room))
					chatRooms[port] = room = new List<ChatMember>();
				room.RemoveAll(m => m.peer == me);
				room.Add(new ChatMember { peer = me, accountID = r.ReadUInt32(), name = r.ReadString() });
				NotifyChatPlayers(port, room);
				break;
			case HubOp.LeaveChat:
				LeaveChat(r.ReadInt32(), me);
				break;
			case HubOp.Chat:
				w.Write(SendChat(r.ReadInt32(), me, r.ReadString()));
				break;
			}
		}

		private Session Find(int hubID)
		{
			return sessions.Find(s => s.info.hubID == hubID);
		}

		// An event for one member of a session: the session and the member come first, so that the peer finds it.
		private static void Post(Session s, Member to, HubEvent kind, Action<BinaryWriter> args)
		{
			Post(to.peer, kind, e => { e.Write(s.info.hubID); e.Write(to.id); args(e); });
		}

		private static void Post(Peer to, HubEvent kind, Action<BinaryWriter> args)
		{
			BinaryWriter e = new BinaryWriter(to.events);
			e.Write((byte)kind);
			args(e);
			to.eventCount++;
		}

		// Everybody: every other member. ClientOnly: every member, the sender included. Sender: the host.
		// Target -1: the member of the given player ID.
		private void Send(Session s, BinaryReader r)
		{
			short from = r.ReadInt16();
			int to = r.ReadSByte();
			short player = r.ReadInt16();
			sbyte channel = r.ReadSByte();
			short packetType = r.ReadInt16();
			byte[] data = r.ReadBytes(r.ReadInt32());
			if (s == null || !s.members.Exists(m => m.id == from))
				return;
			foreach (Member m in s.members)
			{
				bool wanted = to == (int)SendTarget.Everybody ? m.id != from : to == (int)SendTarget.ClientOnly ? true
					: to == (int)SendTarget.Sender ? m.id == s.hostID : m.id == player;
				if (wanted)
					Post(s, m, HubEvent.Packet, e => { e.Write(from); e.Write(channel); e.Write(packetType); e.Write(data.Length); e.Write(data); });
			}
		}

		// The member leaves: the others learn it with cause. When the host leaves, the session goes to the
		// lowest remaining player if it allows host migration, else it ends for everyone.
		private void Leave(Session s, Member leaving, SessionDestroyCause cause)
		{
			s.members.Remove(leaving);
			s.info.playersCount = (byte)s.members.Count;
			if (leaving.id != s.hostID)
			{
				foreach (Member m in s.members)
					Post(s, m, HubEvent.Disconnected, e => { e.Write(leaving.id); e.Write((byte)cause); });
			}
			else if (s.hostMigration && s.members.Count > 0)
			{
				short newHost = s.members[0].id;
				foreach (Member m in s.members)
					if (m.id < newHost)
						newHost = m.id;
				s.hostID = newHost;
				foreach (Member m in s.members)
				{
					Post(s, m, HubEvent.Migrated, e => e.Write(newHost));
					Post(s, m, HubEvent.Disconnected, e => { e.Write(leaving.id); e.Write((byte)cause); });
				}
			}
			else
			{
				sessions.Remove(s);
				foreach (Member m in s.members)
					Post(s, m, HubEvent.Dropped, e => e.Write((byte)SessionDestroyCause.lost_connection));
				s.members.Clear();
			}
		}

		// Joinable sessions registered on the master server after fromSessionID, in registration order, of the
		// asking game's version; the reply ends with whether more are left and the version difference of a
		// skipped session.
		private void ListMasterServer(string filter, uint fromSessionID, byte maxCount, int version, BinaryWriter w)
		{
			List<Session> list = new List<Session>();
			bool haveMore = false;
			int versionDiff = 0;
			foreach (Session s in sessions)
			{
				if (!s.onMasterServer || s.info.masterServerSessionID <= fromSessionID || !s.AcceptsPlayers() || !MatchesFilter(s.info, filter))
					continue;
				if (s.info.gameVersion != version)
				{
					versionDiff = s.info.gameVersion - version;
					continue;
				}
				if (maxCount > 0 && list.Count >= maxCount)
				{
					haveMore = true;
					break;
				}
				list.Add(s);
			}
			w.Write(list.Count);
			foreach (Session s in list)
				s.info.Write(w);
			w.Write(haveMore);
			w.Write(versionDiff);
		}

		// The master server reads the game's session string (customParams[1], comma separated) and
		// compares players count (field 2), game type (3) and quick-start flag (8); "-1" in the filter
		// matches any value.
		private static bool MatchesFilter(NetSessionInfo info, string filter)
		{
			if (string.IsNullOrEmpty(filter))
				return true;
			string[] want = filter.Split(',');
			string[] have = info.customParams != null && info.customParams.Length > 1 && info.customParams[1] != null ? info.customParams[1].Split(',') : new string[0];
			foreach (int i in new int[] { 2, 3, 8 })
			{
				if (i >= want.Length || want[i] == "-1")
					continue;
				if (i >= have.Length || have[i] != want[i])
					return false;
			}
			return true;
		}

		private void LeaveChat(int port, Peer peer)
		{
			List<ChatMember> room;
			if (chatRooms.TryGetValue(port, out room) && room.RemoveAll(m => m.peer == peer) > 0)
				NotifyChatPlayers(port, room);
		}

		private bool SendChat(int port, Peer peer, string text)
		{
			List<ChatMember> room;
			ChatMember from = chatRooms.TryGetValue(port, out room) ? room.Find(m => m.peer == peer) : null;
			if (from == null)
				return false;
			foreach (ChatMember m in room)
				Post(m.peer, HubEvent.Chat, e => { e.Write(port); e.Write(from.accountID); e.Write(from.name); e.Write(text); });
			return true;
		}

		private static void NotifyChatPlayers(int port, List<ChatMember> room)
		{
			foreach (ChatMember m in room)
				Post(m.peer, HubEvent.ChatPlayers, e => { e.Write(port); e.Write(room.Count); });
		}
	}
}

// stand-in for the HomeNet networking library (in-process)
using System;
using System.Collections.Generic;

namespace HomeNet
{
	// The in-process "network": every session and chat room of every peer in this process, with the
	// master-server list and the LAN broadcast answered from it.
	internal static class NetHub
	{
		internal class Session
		{
			public NetSessionInfo info;
			public bool onMasterServer;
			public bool onLAN;
			public bool closed;
			public bool hostMigration;
			public short hostID;
			public short nextPlayerID = 1;
			public List<NetSession> members = new List<NetSession>();

			public bool AcceptsPlayers()
			{
				// A session whose host's peer is gone (its program ended) takes no one.
				return !closed && members.Exists(m => m.peer) && (info.maxPlayersCount == 0 || members.Count < info.maxPlayersCount);
			}

			public NetSession Member(short playerID)
			{
				foreach (NetSession m in members)
					if (m.localID == playerID)
						return m;
				return null;
			}
		}

		internal class ChatMember
		{
			public Networking peer;
			public uint accountID;
			public string name;
			public Action<int, int> changedPlayers;
			public Action<int, uint, string, string> chat;
		}

		private static List<Session> sessions = new List<Session>();
		private static Dictionary<int, List<ChatMember>> chatRooms = new Dictionary<int, List<ChatMember>>();
		private static int lastHubID;
		private static uint lastMasterServerID;
		private static Random keys = new Random();

		public static void Register(Session s)
		{
			s.info.hubID = ++lastHubID;
			if (s.onMasterServer)
			{
				s.info.masterServerSessionID = ++lastMasterServerID;
				s.info.masterServerSessionKey = (uint)keys.Next(1, int.MaxValue);
			}
			sessions.Add(s);
		}

		public static void Unregister(Session s)
		{
			sessions.Remove(s);
		}

		public static Session Find(int hubID)
		{
			foreach (Session s in sessions)
				if (s.info.hubID == hubID)
					return s;
			return null;
		}

		// Joinable sessions registered on the master server after fromSessionID, in registration order.
		public static List<NetSessionInfo> ListMasterServer(string filter, uint fromSessionID, byte maxCount, out bool haveMore, out int versionDiff)
		{
			List<NetSessionInfo> list = new List<NetSessionInfo>();
			haveMore = false;
			versionDiff = 0;
			foreach (Session s in sessions)
			{
				if (!s.onMasterServer || s.info.masterServerSessionID <= fromSessionID || !s.AcceptsPlayers() || !MatchesFilter(s.info, filter))
					continue;
				if (s.info.gameVersion != NetConfig.gameVersion)
				{
					versionDiff = s.info.gameVersion - NetConfig.gameVersion;
					continue;
				}
				if (maxCount > 0 && list.Count >= maxCount)
				{
					haveMore = true;
					break;
				}
				list.Add(s.info.Copy());
			}
			return list;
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

		public static List<Session> LANSessions()
		{
			List<Session> list = new List<Session>();
			foreach (Session s in sessions)
				if (s.onLAN && s.AcceptsPlayers())
					list.Add(s);
			return list;
		}

		public static void JoinChat(int port, ChatMember member)
		{
			LeaveChat(port, member.peer, false);
			List<ChatMember> room;
			if (!chatRooms.TryGetValue(port, out room))
				chatRooms[port] = room = new List<ChatMember>();
			room.Add(member);
			NotifyChatPlayers(port, room);
		}

		public static void LeaveChat(int port, Networking peer, bool notify)
		{
			List<ChatMember> room;
			if (!chatRooms.TryGetValue(port, out room))
				return;
			if (room.RemoveAll(m => ReferenceEquals(m.peer, peer)) > 0 && notify)
				NotifyChatPlayers(port, room);
		}

		public static void LeaveAllChats(Networking peer)
		{
			foreach (int port in new List<int>(chatRooms.Keys))
				LeaveChat(port, peer, true);
		}

		public static bool SendChat(int port, Networking peer, string text)
		{
			List<ChatMember> room;
			if (!chatRooms.TryGetValue(port, out room))
				return false;
			ChatMember from = room.Find(m => ReferenceEquals(m.peer, peer));
			if (from == null)
				return false;
			foreach (ChatMember m in room)
			{
				ChatMember to = m;
				to.peer.Post(() => { if (to.chat != null) to.chat(port, from.accountID, from.name, text); });
			}
			return true;
		}

		private static void NotifyChatPlayers(int port, List<ChatMember> room)
		{
			int count = room.Count;
			foreach (ChatMember m in room)
			{
				ChatMember to = m;
				to.peer.Post(() => { if (to.changedPlayers != null) to.changedPlayers(port, count); });
			}
		}
	}
}

// stand-in for the HomeNet networking library (sessions and chat carried between the games of this machine)
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace HomeNet
{
	// A peer: one connection to the hub (NetHub) at NetConfig.hubAddress, opened on its first request.
	// Instance is the local game's peer; CreatePeer makes further peers (e.g. a second player in a test)
	// that work the same way. Each Update takes what the hub keeps for the peer and hands it to the
	// handlers. Once the hub is gone, every session of the peer ends as a lost connection.
	public class Networking : MonoBehaviour
	{
		public static Networking Instance { get; private set; }

		public event Action<DebugLevel, string> customLog;
		public event Action destroyingNetworking;
		public event Action destroyedNetworking;
		public event Action<NetSession, SessionDestroyCause> destroyedSession;
		public event Action<NetSession> joinSessionCompleted;
		public event Action<NetSession, short> playerJoined;
		public event Action<NetSession, short, SessionDestroyCause> playerDisconnected;
		public event Action<NetSession, short, sbyte, short, byte[]> receivePacket;
		public event Action<NetSession, short> hostMigrated;
		public event Action<NetSessionInfo> receivedMasterServerSession;
		public event Action<bool, bool, int> finishedReceiveMasterServerSessions;
#pragma warning disable 67 // the hub's master server accepts every registration of this game's version
		public event Action<NetSession> failedRegisterSessionInMasterServer;
		public event Action<NetSession, int> masterServerInvalidProtocolVersion;
#pragma warning restore 67
		public event Action<NetSessionInfo> lanDiscoveryFound;
		public event Action<int, bool> lanDiscoveryTimeout;

		internal List<NetSession> sessions = new List<NetSession>();
		internal bool destroying;
		private bool destroyed;
		private Queue<Action> inbox = new Queue<Action>();
		private HubLink link;
		private bool lost;
		private Dictionary<int, (Action<int, int> players, Action<int, uint, string, string> lines)> chats = new Dictionary<int, (Action<int, int>, Action<int, uint, string, string>)>();
		private object masterServerRequest;
		private object lanDiscovery;

		public static bool CreateInstance(bool dontDestroyOnLoad)
		{
			if (Instance != null)
				return false;
			Instance = NewPeer("HomeNet.Networking", dontDestroyOnLoad);
			return true;
		}

		// A further peer, not the Instance; it survives level loads.
		public static Networking CreatePeer(string name)
		{
			return NewPeer(name, true);
		}

		private static Networking NewPeer(string name, bool dontDestroyOnLoad)
		{
			GameObject go = new GameObject(name);
			if (dontDestroyOnLoad)
				UnityEngine.Object.DontDestroyOnLoad(go);
			return (Networking)go.AddComponent(typeof(Networking));
		}

		public static string GetPrivateIP()
		{
			return "127.0.0.1";
		}

		public virtual void Update()
		{
			BinaryReader r = link != null && !destroyed ? Call(HubOp.Poll, null) : null;
			for (int n = r != null ? r.ReadInt32() : 0; n > 0; n--)
				Receive(r);
			for (int n = inbox.Count; n > 0 && !destroyed; n--)
				inbox.Dequeue()();
		}

		public virtual void OnDestroy()
		{
			TearDown(SessionDestroyCause.lost_connection, false);
		}

		internal void Post(Action a)
		{
			if (!destroyed)
				inbox.Enqueue(a);
		}

		// The hub's reply to a request, or null once it cannot be reached.
		internal BinaryReader Call(HubOp op, Action<BinaryWriter> args)
		{
			if (lost)
				return null;
			if (link == null)
				link = HubLink.Open();
			BinaryReader reply = link != null ? link.Call(op, args) : null;
			if (reply == null)
			{
				lost = true;
				Log(DebugLevel.WARNING, "no connection to the hub at " + NetConfig.hubAddress);
				chats.Clear();
				foreach (NetSession s in sessions.ToArray())
					Post(() => s.Drop(SessionDestroyCause.lost_connection));
			}
			return reply;
		}

		// One event that the hub kept for this peer, handed on in order.
		private void Receive(BinaryReader r)
		{
			HubEvent kind = (HubEvent)r.ReadByte();
			if (kind == HubEvent.ChatPlayers || kind == HubEvent.Chat)
			{
				int port = r.ReadInt32();
				var room = chats.TryGetValue(port, out var c) ? c : default;
				if (kind == HubEvent.ChatPlayers)
				{
					int count = r.ReadInt32();
					Post(() => { if (room.players != null) room.players(port, count); });
				}
				else
				{
					uint accountID = r.ReadUInt32();
					string name = r.ReadString(), text = r.ReadString();
					Post(() => { if (room.lines != null) room.lines(port, accountID, name, text); });
				}
				return;
			}
			int hubID = r.ReadInt32();
			short localID = r.ReadInt16();
			NetSession s = sessions.Find(m => m.info.hubID == hubID && m.localID == localID);
			Action<NetSession> raise;
			switch (kind)
			{
			case HubEvent.Packet:
				short from = r.ReadInt16();
				sbyte channel = r.ReadSByte();
				short packetType = r.ReadInt16();
				byte[] data = r.ReadBytes(r.ReadInt32());
				raise = m => RaiseReceivePacket(m, from, channel, packetType, data);
				break;
			case HubEvent.Joined:
				short joined = r.ReadInt16();
				raise = m => RaisePlayerJoined(m, joined);
				break;
			case HubEvent.Disconnected:
				short left = r.ReadInt16();
				SessionDestroyCause cause = (SessionDestroyCause)r.ReadByte();
				raise = m => RaisePlayerDisconnected(m, left, cause);
				break;
			case HubEvent.Migrated:
				short newHost = r.ReadInt16();
				raise = m => { m.hostID = newHost; Log(DebugLevel.INFO, "host migrated to player " + newHost); RaiseHostMigrated(m, newHost); };
				break;
			default:
				SessionDestroyCause dropped = (SessionDestroyCause)r.ReadByte();
				raise = m => m.Drop(dropped);
				break;
			}
			if (s != null)
				Post(() => { if (s.connected) raise(s); });
		}

		internal void Log(DebugLevel level, string text)
		{
			if (customLog != null)
				customLog(level, "HomeNet " + name + ": " + text);
		}

		public NetSession CreateSession(NetCreateSessionParams p)
		{
			if (destroying || p == null || p.sessionInfo == null)
				return null;
			NetSessionInfo info = p.sessionInfo.Copy();
			info.hostAddress = GetPrivateIP();
			info.gameVersion = NetConfig.gameVersion;
			BinaryReader r = Call(HubOp.Create, w => { info.Write(w); w.Write(p.registerOnMasterServer); w.Write(p.broadcastSessionOnLAN); });
			if (r == null)
				return null;
			NetSession session = new NetSession(this, NetSessionInfo.Read(r));
			session.localID = session.hostID = r.ReadInt16();
			session.connected = true;
			sessions.Add(session);
			Log(DebugLevel.INFO, "created session " + session.info.hubID + (p.registerOnMasterServer ? " on master server as " + session.info.masterServerSessionID : "") + (p.broadcastSessionOnLAN ? " on LAN" : ""));
			return session;
		}

		// Returns at once; joinSessionCompleted or destroyedSession follows on a later Update.
		public NetSession JoinSession(NetJoinSessionParams p)
		{
			if (destroying || p == null || p.sessionInfo == null)
				return null;
			NetSession session = new NetSession(this, p.sessionInfo);
			sessions.Add(session);
			Post(session.CompleteJoin);
			return session;
		}

		public void GetMasterServerSessions(string customParams, uint fromSessionID, byte maxCount)
		{
			object request = masterServerRequest = new object();
			Post(() => {
				if (masterServerRequest != request)
					return;
				BinaryReader r = Call(HubOp.ListMaster, w => { w.Write(customParams ?? ""); w.Write(fromSessionID); w.Write(maxCount); w.Write(NetConfig.gameVersion); });
				for (int n = r != null ? r.ReadInt32() : 0; n > 0; n--)
				{
					if (receivedMasterServerSession != null)
						receivedMasterServerSession(NetSessionInfo.Read(r));
					if (masterServerRequest != request)
						return;
				}
				masterServerRequest = null;
				// Without the hub the request times out.
				if (finishedReceiveMasterServerSessions != null)
					finishedReceiveMasterServerSessions(r == null, r != null && r.ReadBoolean(), r != null ? r.ReadInt32() : 0);
			});
		}

		public void StopGettingMasterServerSessions()
		{
			masterServerRequest = null;
		}

		// One sweep over the sessions broadcast on the LAN; lanDiscoveryTimeout ends it unless it was stopped.
		public void DiscoverSessionOnLAN(NetLANDiscoveryParams p, Func<NetSessionInfo, object, bool> filter, object filterParam)
		{
			object discovery = lanDiscovery = new object();
			Post(() => {
				if (lanDiscovery != discovery)
					return;
				int invalidVersion = 0;
				bool foundFiltered = false;
				BinaryReader r = Call(HubOp.ListLAN, null);
				for (int n = r != null ? r.ReadInt32() : 0; n > 0; n--)
				{
					NetSessionInfo info = NetSessionInfo.Read(r);
					if (info.gameVersion != NetConfig.gameVersion)
					{
						invalidVersion = info.gameVersion - NetConfig.gameVersion;
						continue;
					}
					if (filter != null && !filter(info, filterParam))
					{
						foundFiltered = true;
						continue;
					}
					if (lanDiscoveryFound != null)
						lanDiscoveryFound(info);
					if (lanDiscovery != discovery)
						return;
				}
				lanDiscovery = null;
				if (lanDiscoveryTimeout != null)
					lanDiscoveryTimeout(invalidVersion, foundFiltered);
			});
		}

		public void StopSessionOnLANDiscovery()
		{
			lanDiscovery = null;
		}

		public void ConnectToChatRoom(int port, uint accountID, string playerName, Action<int, int> changedPlayersCallback, Action<int, uint, string, string> chatCallback)
		{
			if (destroying)
				return;
			chats[port] = (changedPlayersCallback, chatCallback);
			Call(HubOp.JoinChat, w => { w.Write(port); w.Write(accountID); w.Write(playerName ?? ""); });
		}

		public void SendTextToChatRoom(int port, string text)
		{
			BinaryReader r = Call(HubOp.Chat, w => { w.Write(port); w.Write(text ?? ""); });
			if (r == null || !r.ReadBoolean())
				Log(DebugLevel.WARNING, "not in chat room " + port);
		}

		public void DisconnectFromChat(int port)
		{
			if (chats.Remove(port))
				Call(HubOp.LeaveChat, w => w.Write(port));
		}

		// Leaves every session and room at once; the other peers see lost_connection.
		public void Destroy()
		{
			TearDown(SessionDestroyCause.lost_connection, true);
		}

		// Leaves every session and room; the other peers see user_exit_game after what was sent before.
		public void GracefulDestroy()
		{
			TearDown(SessionDestroyCause.user_exit_game, true);
		}

		private void TearDown(SessionDestroyCause othersCause, bool destroyObject)
		{
			if (destroying)
				return;
			destroying = true;
			if (destroyingNetworking != null)
				destroyingNetworking();
			foreach (NetSession s in sessions.ToArray())
				s.Leave(othersCause);
			foreach (int port in new List<int>(chats.Keys))
				DisconnectFromChat(port);
			if (link != null)
				link.Close();
			lost = true;
			masterServerRequest = null;
			lanDiscovery = null;
			destroyed = true;
			inbox.Clear();
			if (ReferenceEquals(Instance, this))
				Instance = null;
			if (destroyedNetworking != null)
				destroyedNetworking();
			if (destroyObject)
				UnityEngine.Object.Destroy(gameObject);
		}

		internal void RaiseReceivePacket(NetSession s, short fromPlayerID, sbyte channel, short packetType, byte[] data)
		{
			if (receivePacket != null)
				receivePacket(s, fromPlayerID, channel, packetType, data);
		}

		internal void RaisePlayerJoined(NetSession s, short playerID)
		{
			Log(DebugLevel.INFO, "player " + playerID + " joined");
			if (playerJoined != null)
				playerJoined(s, playerID);
		}

		internal void RaisePlayerDisconnected(NetSession s, short playerID, SessionDestroyCause cause)
		{
			Log(DebugLevel.INFO, "player " + playerID + " left: " + cause);
			if (playerDisconnected != null)
				playerDisconnected(s, playerID, cause);
		}

		internal void RaiseHostMigrated(NetSession s, short newHostID)
		{
			if (hostMigrated != null)
				hostMigrated(s, newHostID);
		}

		internal void RaiseJoinSessionCompleted(NetSession s)
		{
			if (joinSessionCompleted != null)
				joinSessionCompleted(s);
		}

		internal void RaiseDestroyedSession(NetSession s, SessionDestroyCause cause)
		{
			if (destroyedSession != null)
				destroyedSession(s, cause);
		}
	}
}

// stand-in for the HomeNet networking library (in-process)
using System;
using System.Collections.Generic;
using UnityEngine;

namespace HomeNet
{
	// A peer of the in-process network. Instance is the local game's peer; CreatePeer makes further
	// peers (e.g. a second player in a test) that work the same way. Everything a peer receives is
	// queued and handed to its handlers in its Update.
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
#pragma warning disable 67 // the in-process master server accepts every registration of this game's version
		public event Action<NetSession> failedRegisterSessionInMasterServer;
		public event Action<NetSession, int> masterServerInvalidProtocolVersion;
#pragma warning restore 67
		public event Action<NetSessionInfo> lanDiscoveryFound;
		public event Action<int, bool> lanDiscoveryTimeout;

		internal List<NetSession> sessions = new List<NetSession>();
		internal bool destroying;
		private bool destroyed;
		private Queue<Action> inbox = new Queue<Action>();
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

		internal void Log(DebugLevel level, string text)
		{
			if (customLog != null)
				customLog(level, "HomeNet " + name + ": " + text);
		}

		public NetSession CreateSession(NetCreateSessionParams p)
		{
			if (destroying || p == null || p.sessionInfo == null)
				return null;
			NetHub.Session s = new NetHub.Session();
			s.info = p.sessionInfo.Copy();
			s.info.hostAddress = GetPrivateIP();
			s.info.gameVersion = NetConfig.gameVersion;
			s.onMasterServer = p.registerOnMasterServer;
			s.onLAN = p.broadcastSessionOnLAN;
			NetHub.Register(s);
			NetSession session = new NetSession(this);
			session.hub = s;
			session.localID = s.hostID = s.nextPlayerID++;
			s.members.Add(session);
			s.info.playersCount = 1;
			session.connected = true;
			sessions.Add(session);
			Log(DebugLevel.INFO, "created session " + s.info.hubID + (s.onMasterServer ? " on master server as " + s.info.masterServerSessionID : "") + (s.onLAN ? " on LAN" : ""));
			return session;
		}

		// Returns at once; joinSessionCompleted or destroyedSession follows on a later Update.
		public NetSession JoinSession(NetJoinSessionParams p)
		{
			if (destroying || p == null || p.sessionInfo == null)
				return null;
			NetSession session = new NetSession(this);
			session.joinInfo = p.sessionInfo;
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
				bool haveMore;
				int versionDiff;
				List<NetSessionInfo> list = NetHub.ListMasterServer(customParams, fromSessionID, maxCount, out haveMore, out versionDiff);
				foreach (NetSessionInfo info in list)
				{
					if (receivedMasterServerSession != null)
						receivedMasterServerSession(info);
					if (masterServerRequest != request)
						return;
				}
				masterServerRequest = null;
				if (finishedReceiveMasterServerSessions != null)
					finishedReceiveMasterServerSessions(false, haveMore, versionDiff);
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
				foreach (NetHub.Session s in NetHub.LANSessions())
				{
					if (s.info.gameVersion != NetConfig.gameVersion)
					{
						invalidVersion = s.info.gameVersion - NetConfig.gameVersion;
						continue;
					}
					NetSessionInfo info = s.info.Copy();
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
			NetHub.ChatMember m = new NetHub.ChatMember();
			m.peer = this;
			m.accountID = accountID;
			m.name = playerName;
			m.changedPlayers = changedPlayersCallback;
			m.chat = chatCallback;
			NetHub.JoinChat(port, m);
		}

		public void SendTextToChatRoom(int port, string text)
		{
			if (!NetHub.SendChat(port, this, text))
				Log(DebugLevel.WARNING, "not in chat room " + port);
		}

		public void DisconnectFromChat(int port)
		{
			NetHub.LeaveChat(port, this, true);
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
			NetHub.LeaveAllChats(this);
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

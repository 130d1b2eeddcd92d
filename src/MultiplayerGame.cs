/*
 * Runs a networked naval match as a single persistent object that keeps the roster of
 * MultiplayerPlayer entries, the match config and all per-match counters. Network events and
 * incoming packets come in through handlers registered in Start. Event_receivePacket routes each
 * packet by type to a Receive_ method, which reads the fields in the exact order the matching Send
 * or On method wrote them. Every frame, Update drives the level-start handshake, outgoing event,
 * position and damage packets, controlled-ship announcements, and local checks for leaving the
 * play area or avoiding PvP fights. The server alone assigns parties, balances teams and
 * rebroadcasts player info, and per-player random sequences are seeded from values exchanged over
 * the network. Match results set reward gold and score, and a revenge round resets the per-match
 * state and reloads the level.
 */
using UnityEngine;

[System.Serializable]
public class MultiplayerGame : MonoBehaviour {
    /// <summary>
    /// The one live game object. Awake sets it for the first instance and destroys any later one.
    /// ShutdownNetwork and OnDestroy set it back to null.
    /// </summary>
    [System.NonSerialized]
    public static MultiplayerGame instance;
    
    /// <summary>
    /// Prefab placed repeatedly along the border of the play area by AfterPlayerStartMissionMulti,
    /// so players can see where the allowed area ends.
    /// </summary>
    public GameObject allowedAreaLimitObject;
    /// <summary>
    /// Target spacing between border props. The side length is divided by it to get a whole number
    /// of segments, so it must be positive for that count to be finite.
    /// </summary>
    public float allowedAreaLimitObjectDist;

    /// <summary>
    /// Null when no MultiplayerSession existed in Awake, or after Event_destroyedSession. Every
    /// send checks it, so sends silently become no-ops once the session is gone.
    /// </summary>
    protected HomeNet.NetSession session;
    /// <summary>
    /// Copied once from the session info in Update, as soon as the session reports a nonzero ID. A
    /// zero ID blocks score submission in HaveScorePointsToSend.
    /// </summary>
    protected uint masterServerSessionID;
    protected uint masterServerSessionKey;
    /// <summary>
    /// Attached to each incoming packet's bytes only for the length of Event_receivePacket and
    /// detached afterwards, so handlers must not keep it.
    /// </summary>
    protected HomeNet.NetByteStream recvStream;
    /// <summary>
    /// One shared buffer for every outgoing packet. Each ClearWrite replaces the previous content,
    /// so a packet must be fully written and sent before the next one is built.
    /// </summary>
    protected HomeNet.NetByteStream sendStream;
    protected bool isServer;
    protected bool isQuickStartGameMode;
    /// <summary>
    /// Network player ID of this peer, or -1 when there is no session. Every lookup of the local
    /// player goes through FindPlayer with this number.
    /// </summary>
    protected int localPlayerNum;
    /// <summary>
    /// levelLoaded is set in AfterLoadLevelCallback and stays true for the rest of the match. It
    /// gates disconnect messages, the start handshake and the mission-end calls in OnDestroy.
    /// </summary>
    protected bool levelLoaded;
    /// <summary>
    /// Set by StartGame on the server and by LoadLevel, and cleared when loading finishes. It keeps
    /// StepStartRevenge from starting a second load and freezes party reassignment in
    /// SendPlayerInfo.
    /// </summary>
    protected bool loadingLevel;
    /// <summary>
    /// Becomes true only when StepSendStartingLevel sees every other player report a started level.
    /// Game packets, area checks and controlled-ship messages all wait for it.
    /// </summary>
    protected bool gameStarted;
    /// <summary>
    /// Set when a player leaves while the level is loading or loaded but before the match started.
    /// IsExitGameWithoutPenalty reads it to waive the leaving penalty.
    /// </summary>
    protected bool playerDisconnectedBeforeGameStarted;
    protected float lastEventsPacketTime;
    protected float lastSendDamageTime;
    /// <summary>
    /// Counters for this peer's outgoing position packets, one for player ships and one for AI
    /// ships. Receivers use them to drop position packets that arrive late.
    /// </summary>
    protected int lastPlayerPositionPacketNum;
    protected int lastAIPositionPacketNum;
    /// <summary>
    /// Time of the last starting-level packet, so StepSendStartingLevel sends at most about every
    /// 0.3 seconds.
    /// </summary>
    protected float startingLastPackedTime;
    protected MultiplayerGameConfig gameConfig;
    protected System.Collections.Generic.List<MultiplayerPlayer> players;
    /// <summary>
    /// Snapshot of the roster when the match started. Later disconnects remove entries from players
    /// but not from this array.
    /// </summary>
    protected MultiplayerPlayer[] allPlayersOnStart;
    protected Ship lastControlledShip;
    protected bool showingWaitForOtherPlayersInfo;
    protected bool loadedSelectedShips;    
    /// <summary>
    /// Seed of the game-wide sequence used by Rand(). LoadLevel sets it to the value the server
    /// picked, so all peers draw the same numbers after the load.
    /// </summary>
    protected uint holdRand;
    protected bool applicationIsQuiting;
    /// <summary>
    /// One accumulator per party that damaged a local ship. Entries are never removed, only zeroed
    /// after each send in StepSendReceivedDamage.
    /// </summary>
    protected System.Collections.Generic.List<ReceivedMultiDamage> receivedDamage;
    /// <summary>
    /// Set when damage was queued since the last send. Without it StepSendReceivedDamage does
    /// nothing.
    /// </summary>
    protected bool newReceivedDamage;
    protected float totalReceivedDamage_hull;
    protected float totalReceivedDamage_sail;
    protected float totalReceivedDamage_crew;
    /// <summary>
    /// Totals of damage this player dealt, as reported back by the damaged players in DealtDamage
    /// packets. They feed the damage part of the reward.
    /// </summary>
    protected float totalDealtDamage_hull;
    protected float totalDealtDamage_sail;
    protected float totalDealtDamage_crew;
    protected int throwBarrelsCount;
    protected int throwBarrelsExtraCount;
    protected int throwOilsCount;
    protected int finishMissionDamageRewardGold;
    protected int finishMissionVictoryRewardGold;
    protected int finishMissionTotalRewardGold;
    /// <summary>
    /// Score result for this match: 1 after a victory, -1 after detected cheating or when leaving a
    /// running match with a penalty, otherwise 0.
    /// </summary>
    protected int finishMissionScorePoints;
    protected System.Collections.Generic.List<string> chatLines;
    /// <summary>
    /// The ship stat check is sent once per match, after gameStarted has been true for more than
    /// three seconds of frame time.
    /// </summary>
    protected bool wasSendCheatingCheckValues;
    protected float sendCheatingCheckValuesDelay;
    /// <summary>
    /// Play area bounds on x and z, after subtracting the world offset. The defaults of ±1500 hold
    /// until AfterPlayerStartMissionMulti reads the scene's marker objects.
    /// </summary>
    protected UnityEngine.Vector3 gameAreaMin;
    protected UnityEngine.Vector3 gameAreaMax;
    /// <summary>
    /// 0 means the ship counts as inside, a positive value is the time it went outside, and -1
    /// marks that the out-of-area kill already happened. -1 holds until the ship is back inside or
    /// is no longer alive.
    /// </summary>
    protected float startTimeOutsideAllowedArea;
    /// <summary>
    /// True between the revenge preparation and the end of the reload. OnDestroy skips the
    /// mission-end calls while it is set, and StepStartRevenge uses it to tell its two phases
    /// apart.
    /// </summary>
    protected bool restartingRevenge;
    protected bool showingOutsideAreaWarning;
    /// <summary>
    /// Times of the last PvP hit or shot that involved the local ship. CheckPvPAvoidingFight
    /// consumes them and resets them to 0, which restarts the avoiding timer.
    /// </summary>
    protected float lastPvPHitTime;
    protected float lastPvPShootTime;
    /// <summary>
    /// Result of the previous avoiding check. It picks which angle threshold applies next, so
    /// leaving the avoiding state takes a different test than entering it.
    /// </summary>
    protected bool lastAvoidingAllEnemies;
    protected float avoidingTimeSum;
    protected bool showingAvoidingWarning;
    protected bool useCheckPvPAvoiding;
    /// <summary>
    /// Loaded from the game config on the first check that finds this value at 0. The tier-4 keys
    /// are used for ships of tier 4 or higher.
    /// </summary>
    protected float minPvPDistCheckAvoiding;
    protected float minPvPAvoidingAngle;
    protected float stopPvPAvoidingAngle;
    protected float maxPvPAvoidTime;
    protected float warnPvPAvoidTime;

    /// <summary>
    /// Guards GracefulDestroy against re-entry. While it is set, Event_destroyedSession also
    /// suppresses the disconnected message box.
    /// </summary>
    [System.NonSerialized]
    private static bool insideShutdown;

    /// <summary>
    /// Field defaults. ResetAllOnRestart repeats most of them for a revenge round, but leaves the
    /// area bounds, session and roster alone.
    /// </summary>
    public MultiplayerGame() {
        recvStream = new HomeNet.NetByteStream(null);
        sendStream = new HomeNet.NetByteStream();
        localPlayerNum = -1;
        players = new System.Collections.Generic.List<MultiplayerPlayer>();
        receivedDamage = new System.Collections.Generic.List<ReceivedMultiDamage>();
        chatLines = new System.Collections.Generic.List<string>();
        gameAreaMin = new UnityEngine.Vector3(-1500, 0, -1500);
        gameAreaMax = new UnityEngine.Vector3(1500, 0, 1500);
    }

    /// <summary>
    /// Clears per-match state before a revenge reload. It keeps the session, server role, local
    /// number, config, roster, selections, ready flags, area bounds and loaded PvP tunables. New
    /// buffers and lists are created rather than cleared. Each player's random sequence is rewound
    /// to initHoldRand, which Receive_ReadyStartRevenge has just replaced with the seed sent for
    /// the new round.
    /// </summary>
    protected virtual void ResetAllOnRestart()
    {
        recvStream = new HomeNet.NetByteStream(null);
        sendStream = new HomeNet.NetByteStream();
        levelLoaded = false;
        loadingLevel = false;
        gameStarted = false;
        playerDisconnectedBeforeGameStarted = false;
        lastEventsPacketTime = 0;
        lastSendDamageTime = 0;
        lastPlayerPositionPacketNum = 0;
        lastAIPositionPacketNum = 0;
        startingLastPackedTime = 0;
        lastControlledShip = null;
        showingWaitForOtherPlayersInfo = false;
        loadedSelectedShips = false;
        holdRand = 0;
        applicationIsQuiting = false;
        receivedDamage = new System.Collections.Generic.List<ReceivedMultiDamage>();
        newReceivedDamage = false;
        totalReceivedDamage_hull = 0;
        totalReceivedDamage_sail = 0;
        totalReceivedDamage_crew = 0;
        totalDealtDamage_hull = 0;
        totalDealtDamage_sail = 0;
        totalDealtDamage_crew = 0;
        throwBarrelsCount = 0;
        throwBarrelsExtraCount = 0;
        throwOilsCount = 0;
        finishMissionDamageRewardGold = 0;
        finishMissionVictoryRewardGold = 0;
        finishMissionTotalRewardGold = 0;
        finishMissionScorePoints = 0;
        chatLines = new System.Collections.Generic.List<string>();
        wasSendCheatingCheckValues = false;
        sendCheatingCheckValuesDelay = 0;
        startTimeOutsideAllowedArea = 0;
        restartingRevenge = false;
        showingOutsideAreaWarning = false;
        lastPvPHitTime = 0;
        lastPvPShootTime = 0;
        lastAvoidingAllEnemies = false;
        avoidingTimeSum = 0;
        showingAvoidingWarning = false;

        for (int q = 0; q < players.Count; q++)
        {
            // Restarting from initHoldRand makes Rand(networkNum) repeat the same sequence on
            // every peer that holds the same seed.
            players[q].holdRand = players[q].initHoldRand;
            players[q].startingLevel = 0;
            players[q].lastPlayerPositionPacketNum = 0;
            players[q].lastAIPositionPacketNum = 0;
            players[q].lostShips = false;
            players[q].defeat = false;
            players[q].victory = false;
            players[q].controlledShipMultiplayerID = -1;
            players[q].isDetectedCheating = false;
            players[q].requestingRevenge = false;
            players[q].readyStartRevenge = false;
        }
    }

    public virtual bool IsServer() {
        return this.isServer;
    }
    public virtual bool IsClient() {
        return !this.isServer;
    }
    public virtual bool IsQuickStartGameMode() {
        return this.isQuickStartGameMode;
    }
    public virtual int LocalPlayerNum() {
        return this.localPlayerNum;
    }
    public virtual bool IsGameStarted() {
        return this.gameStarted;
    }

    /// <summary>
    /// Only the first instance survives, and it is kept across level loads so the match outlives
    /// scene changes. The local player is added to the roster here, before any network traffic, on
    /// team A with party netPlayer1. The server may change both later.
    /// </summary>
    public virtual void Awake() {
        if (instance == null) {
            instance = this;                
            UnityEngine.Object.DontDestroyOnLoad(this.gameObject);
            if (MultiplayerSession.instance)
                this.session = MultiplayerSession.instance.GetNetSession();
            else
                UnityEngine.Debug.LogError("MultiplayerSession should be available here");
            if (this.session != null) {
                this.isServer = this.session.IsServer();
                // The session's player ID becomes the network number that every player lookup and
                // every packet payload uses.
                this.localPlayerNum = this.session.GetLocalPlayer().GetPlayerID();
            } else {
                this.isServer = false;
                this.localPlayerNum = -1;
            }

            MultiplayerPlayer pl = new MultiplayerPlayer();
            pl.networkNum = this.LocalPlayerNum();                
            pl.accountUID = CloudSave_UserSession.logged_account_id;
            pl.team = MultiplayerTeam.TeamA;
            pl.party = eParty.netPlayer1;
            // Random.Range with int arguments excludes the upper bound, so the seed is 0..32766.
            // The same value seeds the game-wide sequence until LoadLevel overrides it.
            this.holdRand = pl.holdRand = (uint)UnityEngine.Random.Range(0, 32767);
            pl.initHoldRand = pl.holdRand;
            this.players.Add(pl);
        } else {
            UnityEngine.Debug.LogError("Shouldn't happen");
            UnityEngine.Object.Destroy(this.gameObject);
        }
    }
    public virtual void Start() {
        // Handlers are attached before the first SendPlayerInfo, so the PlayerInfo and GameConfig
        // packets sent in reply reach Event_receivePacket.
        this.RegisterEvents();
        DevConsole.Log("MultiplayerGame Start  player "+this.LocalPlayerNum()+"  IP="+HomeNet.Networking.GetPrivateIP());
        useCheckPvPAvoiding = GameConfig.GetConfigValueAsBool("MultiplayerUseCheckPvPAvoiding");
        this.SendPlayerInfo();
        AntiCheat.OnStartMultiplayer();
    }
    public virtual void OnApplicationQuit() {
        // Lets ShutdownNetwork destroy the networking at once instead of destroying only this
        // object while the application is closing.
        applicationIsQuiting = true;
    }
    public virtual void OnDestroy() {
        AntiCheat.OnEndMultiplayer();
        // A revenge restart has already ended the mission in Receive_PrepareStartRevenge, so the
        // calls are skipped then, and the flag is cleared for later.
        if (levelLoaded && !restartingRevenge) {
            Player.EndMultiMission();
            PlayerMulti.EndMultiMission();
        }
        restartingRevenge = false;
        
        // When this is still the registered instance, ShutdownNetwork only clears instance and
        // destroys this object again, so the networking stays alive.
        MultiplayerGame.ShutdownNetwork();
        // The networking outlives this game when it was destroyed as the instance; a new game registers anew.
        if (HomeNet.Networking.Instance)
            this.UnregisterEvents();

        // Running in the background is only turned off when no session object remains to keep the
        // connection serviced.
        if (!MultiplayerSession.instance)
            Application.runInBackground = false;
        // A later instance may already have registered, so only a matching reference is cleared.
        if (instance == this)
            instance = null;
    }

    /// <summary>
    /// Three cases. While quitting, the networking is destroyed directly. With a live instance,
    /// only the game object is destroyed, and its OnDestroy calls back in with instance already
    /// null. With no instance, the networking is shut down gracefully. Calling this from outside
    /// with a live game therefore takes two passes: the first destroys the game, and the second,
    /// from OnDestroy, runs GracefulDestroy.
    /// </summary>
    public static void ShutdownNetwork() {
        if (!HomeNet.Networking.Instance)
            return;
        if (instance && instance.applicationIsQuiting) {
            HomeNet.Networking.Instance.Destroy();
        } else if (instance) {
            GameObject go = instance.gameObject;
            instance = null;
            UnityEngine.Object.Destroy(go);
        } else {
            // GracefulDestroy can raise network events that lead back here; the flag turns such
            // nested calls into no-ops.
            if (insideShutdown)
                return;
            insideShutdown = true;
            DevConsole.Log("MultiplayerGame.ShutdownNetwork");
            HomeNet.Networking.Instance.GracefulDestroy();
            insideShutdown = false;
        }
    }
    /// <summary>
    /// Copies the given config into a fresh object, so later SetGameConfig calls never change the
    /// caller's instance. The local ship is added to the selection only when its uid is 0 or more,
    /// and the local name comes from the config.
    /// </summary>
    public virtual void Init(MultiplayerGameConfig config, bool isQuickStart){
        DevConsole.Log("MultiplayerGame.Init");
        this.gameConfig = new MultiplayerGameConfig();
        this.gameConfig.Copy(config);
        this.isQuickStartGameMode = isQuickStart;                
        if (MultiplayerSession.instance)
            MultiplayerSession.instance.OnGameChangedPlayers();
        if (this.gameConfig.localPlayerShip != null && this.gameConfig.localPlayerShip.uid >= 0) {
            MultiplayerShipInfo shipInfo = new MultiplayerShipInfo();
            shipInfo.Copy(this.gameConfig.localPlayerShip);
            this.GetLocalPlayer().selectedShips.Add(shipInfo);
        }
        if (this.GetLocalPlayer() != null)
            this.GetLocalPlayer().name = this.gameConfig.localPlayerName;
    }
    public virtual System.Collections.Generic.List<MultiplayerPlayer> GetPlayers() {
        return this.players;
    }
    public virtual MultiplayerPlayer[] GetAllPlayersOnStart() {
        return this.allPlayersOnStart;
    }
    public virtual MultiplayerGameConfig GetGameConfig() {
        return this.gameConfig;
    }
    /// <summary>
    /// Linear search by network number that returns the first match, or null when the number is not
    /// in the roster. Every player lookup in the game goes through it.
    /// </summary>
    public virtual MultiplayerPlayer FindPlayer(int num) {
        for (int q = 0; q < this.players.Count; q++)
            if (this.players[q].networkNum == num)
                return this.players[q];
        return null;
    }
    /// <summary>
    /// Returns the first player holding the party, or null. UpdateParties can give two players the
    /// same party in the overflow case, and then the earlier entry wins.
    /// </summary>
    public virtual MultiplayerPlayer FindPlayerByParty(eParty p) {
        for (int q = 0; q < this.players.Count; q++)
            if (this.players[q].party == p)
                return this.players[q];
        return null;
    }
    public virtual MultiplayerPlayer GetLocalPlayer() {
        return this.FindPlayer(this.LocalPlayerNum());
    }
    /// <summary>
    /// Goes through OnChangedLocalPlayer, which can turn the flag straight back off and then
    /// broadcast the result.
    /// </summary>
    public virtual void SetLocalPlayerReady(bool ready) {
        MultiplayerPlayer player = this.GetLocalPlayer();
        if (player != null) {
            player.isReady = ready;
            this.OnChangedLocalPlayer();
        }
    }
    public virtual bool IsLocalPlayerReady() {
        MultiplayerPlayer player = this.GetLocalPlayer();
        return player != null ? player.isReady : false;
    }
    public virtual int GetLocalPlayerSelectedShipsCount() {
        MultiplayerPlayer player = this.GetLocalPlayer();
        return player == null ? 0 : player.selectedShips.Count;
    }
    /// <summary>
    /// A ship is identified by type plus localIndex; uid and save are not compared. Selecting a
    /// pair that is already there does nothing, deselecting removes it and broadcasts, and
    /// deselecting an absent pair does nothing. New entries keep the list sorted by localIndex:
    /// with indexes [1, 4], adding 3 stops at j = 1 and gives [1, 3, 4]. An equal index from
    /// another type goes after the existing ones, because the test is strict.
    /// </summary>
    public virtual void SetLocalPlayerSelectedShip(bool selected, eShipType type, int idx, int uid, string save) {
        MultiplayerPlayer player = this.GetLocalPlayer();
        if (player == null)
            return;
        for (int q = 0; q < player.selectedShips.Count; q++) {
            if (player.selectedShips[q].type == type && player.selectedShips[q].localIndex == idx) {
                if (selected) {
                    // Already added 
                } else {
                    player.selectedShips.RemoveAt(q);
                    this.OnChangedLocalPlayer();
                }
                return;
            }
        }
        if (selected) {
            // I want to keep selected ships sorted by localIndex            
            int j = 0;
            for (j = 0; j < player.selectedShips.Count; j++) {
                if (idx < player.selectedShips[j].localIndex)
                    break;
            }  
            MultiplayerShipInfo shipInfo = new MultiplayerShipInfo();
            shipInfo.type = type;
            shipInfo.localIndex = idx;
            shipInfo.uid = uid; 
            shipInfo.save = save;                              
            if (j < player.selectedShips.Count) 
                player.selectedShips.Insert(j, shipInfo);
            else
                player.selectedShips.Add(shipInfo);
            this.OnChangedLocalPlayer();
        }
    }
    /// <summary>
    /// An empty roster counts as all ready; StartGame adds its own check for at least two players.
    /// </summary>
    public virtual bool AreAllPlayersReady() {
        for (int q = 0; q < this.players.Count; q++)
            if (!this.players[q].isReady)
                return false;
        return true;
    }
    /// <summary>
    /// Enemy rules depend on the game type. Any other type logs and treats every pair as friendly,
    /// so damage queuing and PvP tracking see no enemies.
    /// </summary>
    public virtual bool ArePartiesEnemies(eParty party1, eParty party2) {
        bool result;
        if (this.GetGameConfig().gameType == eMultiGameType.eMultiGameTypePvP)
            result = this.ArePartiesEnemiesPvP(party1, party2);
        else if (this.GetGameConfig().gameType == eMultiGameType.eMultiGameTypePvE)
            result = this.ArePartiesEnemiesPvE(party1, party2);
        else {
            UnityEngine.Debug.Log("ArePartiesEnemies - unknown gameType="+this.GetGameConfig().gameType);
            result = false;
        }
        return result;
    }
    /// <summary>
    /// Looks up each party's team in the roster, and the last matching entry wins. Parties that
    /// belong to no player, such as AI or white flag, are never found, so in PvP they are never
    /// anyone's enemy. Example: netPlayer1 on team A and netPlayer4 on team B are enemies, while
    /// netPlayer1 and an AI party are not.
    /// </summary>
    public virtual bool ArePartiesEnemiesPvP(eParty party1, eParty party2) {
        MultiplayerTeam team1 = MultiplayerTeam.TeamA;
        bool team1Found = false;
        MultiplayerTeam team2 = MultiplayerTeam.TeamA;
        bool team2Found = false;

        for (int q = 0; q < players.Count; q++) {
            if (players[q].party == party1) {
                team1 = players[q].team;
                team1Found = true;
            }
            if (players[q].party == party2) {
                team2 = players[q].team;
                team2Found = true;
            }
        }

        return team1Found && team2Found && team1 != team2;
    }
    /// <summary>
    /// PvE splits the world into net players and everyone else. netPlayer1 and netPlayer2 are
    /// friends, while netPlayer1 and an AI party are enemies.
    /// </summary>
    public virtual bool ArePartiesEnemiesPvE(eParty party1, eParty party2) {
        return Party.IsNetPlayer(party1) != Party.IsNetPlayer(party2);
    }
    public virtual int CountPlayersInTeam(MultiplayerTeam team) {
        int count = 0;
        for (int q = 0; q < this.players.Count; q++) {
            if (this.players[q].team == team)
                ++count;
        }
        return count;
    }
    public virtual bool BalanceTeamsCount(MultiplayerPlayer exceptPlayer) {
        return BalanceTeamsCount(exceptPlayer, true);
    }
    /// <summary>
    /// Does nothing, and returns false, without a config, for one-team game types, or when the team
    /// sizes differ by at most 1. Otherwise it moves players from the bigger team, walking the
    /// roster from its end and skipping exceptPlayer, until the gap is at most 1. Example: A=4, B=1
    /// moves the last team-A player, giving A=3, B=2. It returns true whenever the gap was over 1
    /// on entry, even if the skip left it unbalanced.
    /// </summary>
    public virtual bool BalanceTeamsCount(MultiplayerPlayer exceptPlayer, bool sendChanges) {
        if (gameConfig == null)
            return false;
        if (MultiplayerConfig.IsPlayersInOneTeamGameType(gameConfig.gameType))
            return false;
        int teamACount = CountPlayersInTeam(MultiplayerTeam.TeamA);
        int teamBCount = CountPlayersInTeam(MultiplayerTeam.TeamB);
        if (Mathf.Abs(teamACount - teamBCount) <= 1)
            return false;
        MultiplayerTeam emptyTeam = (teamACount < teamBCount ? MultiplayerTeam.TeamA : MultiplayerTeam.TeamB);
        for (int q = players.Count - 1; q >= 0; --q) {
            if (players[q] != exceptPlayer && players[q].team != emptyTeam) {
                // Move this player to emptyTeam                
                SetPlayerTeam(players[q].networkNum, emptyTeam, false, sendChanges);
                
                if (emptyTeam == MultiplayerTeam.TeamA) {
                    teamACount++;
                    teamBCount--;
                }
                else {
                    teamACount--;
                    teamBCount++;
                }
                if (Mathf.Abs(teamACount - teamBCount) <= 1)
                    break;
            }
        } 
        return true;
    }
    /// <summary>
    /// Runs on the server right after SetPlayerInfo added a new player. The host's local entry is
    /// excluded from moving, and sendChanges is false because SetPlayerInfo broadcasts the whole
    /// roster right afterwards.
    /// </summary>
    public virtual void UpdateNewPlayerTeam(MultiplayerPlayer player, bool sendChanges) {
        if (gameConfig == null)
            return;
        if (MultiplayerConfig.IsPlayersInOneTeamGameType(gameConfig.gameType))
            return;
        // In case when it was all players in one team, and host now sets player2 to team A
        // All players are connected, send them information only once
        if (BalanceTeamsCount(GetLocalPlayer(), sendChanges))
            return;
        int teamACount = CountPlayersInTeam(MultiplayerTeam.TeamA);
        int teamBCount = CountPlayersInTeam(MultiplayerTeam.TeamB);
        if (player.team == MultiplayerTeam.TeamA) {
            if (teamACount - teamBCount > 1)
                SetPlayerTeam(player.networkNum, MultiplayerTeam.TeamB, false, sendChanges);
        }
        else {
            if (teamBCount - teamACount > 1)
                SetPlayerTeam(player.networkNum, MultiplayerTeam.TeamA, false, sendChanges);
        }
    }
    /// <summary>
    /// A client may not leave a team it is alone in, since that would empty the team; the count
    /// includes itself. After the change the server rebalances the other players, keeping itself
    /// fixed.
    /// </summary>
    public virtual void SetLocalPlayerTeam(MultiplayerTeam team) {
        MultiplayerPlayer player = this.GetLocalPlayer();
        if (player != null) {
            if (this.IsClient() && this.CountPlayersInTeam(player.team) == 1) {
                // Client can move himself away only if other players are in his team
                return;
            }
            player.team = team;
            this.OnChangedLocalPlayer();
            if (this.IsServer())
                this.BalanceTeamsCount(player);
        }
    }
    public virtual void SetPlayerTeam(int networkNum, MultiplayerTeam team) {
        this.SetPlayerTeam(networkNum, team, true, true);
    }
    /// <summary>
    /// A client may only change its own team; the server may change anyone's. With sendChanges, a
    /// change to the local player goes through OnChangedLocalPlayer and a change to another player
    /// goes through a full SendPlayerInfo. With updateEmpty, the server rebalances and leaves the
    /// moved player in place.
    /// </summary>
    public virtual void SetPlayerTeam(int networkNum, MultiplayerTeam team, bool updateEmpty, bool sendChanges) {
        if (networkNum != this.LocalPlayerNum() && !this.IsServer())
            return;
        MultiplayerPlayer player = this.FindPlayer(networkNum);
        if (player != null) {
            player.team = team;
            if (sendChanges) {
                if (networkNum == this.LocalPlayerNum())
                    this.OnChangedLocalPlayer();
                else
                    this.SendPlayerInfo();
            }
            if (MultiplayerSession.instance)
                MultiplayerSession.instance.OnGameChangedPlayers();
            if (updateEmpty && this.IsServer())
                this.BalanceTeamsCount(player);
        }
    }
    /// <summary>
    /// Keeps the rule that a ready player has at least one selected ship. The
    /// SetLocalPlayerReady(false) branch re-enters here once with ready false, so the broadcast
    /// still happens, only in that nested call.
    /// </summary>
    public virtual void OnChangedLocalPlayer() {
        // If local player is ready, but doesn't have any selectedShips - set him to not ready
        if (this.IsLocalPlayerReady() && this.GetLocalPlayerSelectedShipsCount() == 0)
            this.SetLocalPlayerReady(false);
        else
            this.SendPlayerInfo();
        if (MultiplayerSession.instance)
            MultiplayerSession.instance.OnGameChangedPlayers();
    }
    /// <summary>
    /// The server gives parties netPlayer1..netPlayerN, where N is the last entry of
    /// MultiplayerConfig.playersCount. Team A takes slots from the front and team B from the back,
    /// in roster order. Example: N = 4 and teams [A, B, A] give netPlayer1, netPlayer4, netPlayer2.
    /// With more players than slots, the extras get netPlayer1 and an error is logged.
    /// </summary>
    public virtual void UpdateParties() {
        System.Collections.Generic.List<eParty> availableParties = new System.Collections.Generic.List<eParty>();
        int maxPlayers = MultiplayerConfig.playersCount[MultiplayerConfig.playersCount.Length - 1];
        for (int q = 0; q < maxPlayers; q++)
            availableParties.Add((eParty)((int)eParty.netPlayer1 + q));
        for (int q = 0; q < this.players.Count; q++) {
            if (availableParties.Count == 0) {
                UnityEngine.Debug.LogError("too many players");
                this.players[q].party = eParty.netPlayer1;
            } else if (this.players[q].team == MultiplayerTeam.TeamA) {
                this.players[q].party = availableParties[0];
                availableParties.RemoveAt(0);
            } else {
                this.players[q].party = availableParties[availableParties.Count - 1];
                availableParties.RemoveAt(availableParties.Count - 1);
            }
        }
    }

    // ----------------------------------------------------------
    // Network functions
    private void RegisterEvents() {
        DevConsole.Log("Net: RegisterEvents");
        // Every handler added here is removed in UnregisterEvents. The two lists must stay
        // matched, or the networking object would keep calling into a destroyed game.
        HomeNet.Networking.Instance.destroyingNetworking += this.Event_destroyingNetworking;
        HomeNet.Networking.Instance.destroyedNetworking += this.Event_destroyedNetworking;
        HomeNet.Networking.Instance.destroyedSession += this.Event_destroyedSession;
        HomeNet.Networking.Instance.customLog += this.Event_customLog;
        HomeNet.Networking.Instance.receivePacket += this.Event_receivePacket;
        HomeNet.Networking.Instance.joinSessionCompleted += this.Event_joinSessionCompleted;
        HomeNet.Networking.Instance.hostMigrated += this.Event_hostMigrated;
        HomeNet.Networking.Instance.playerJoined += this.Event_playerJoined;
        HomeNet.Networking.Instance.playerDisconnected += this.Event_playerDisconnected;
        HomeNet.Networking.Instance.receivedMasterServerSession += this.Event_receivedMasterServerSession;
        HomeNet.Networking.Instance.finishedReceiveMasterServerSessions += this.Event_finishedReceiveMasterServerSessions;
    }
    private void UnregisterEvents() {
        HomeNet.Networking.Instance.destroyingNetworking -= this.Event_destroyingNetworking;
        HomeNet.Networking.Instance.destroyedNetworking -= this.Event_destroyedNetworking;
        HomeNet.Networking.Instance.destroyedSession -= this.Event_destroyedSession;
        HomeNet.Networking.Instance.customLog -= this.Event_customLog;
        HomeNet.Networking.Instance.receivePacket -= this.Event_receivePacket;
        HomeNet.Networking.Instance.joinSessionCompleted -= this.Event_joinSessionCompleted;
        HomeNet.Networking.Instance.hostMigrated -= this.Event_hostMigrated;
        HomeNet.Networking.Instance.playerJoined -= this.Event_playerJoined;
        HomeNet.Networking.Instance.playerDisconnected -= this.Event_playerDisconnected;
        HomeNet.Networking.Instance.receivedMasterServerSession -= this.Event_receivedMasterServerSession;
        HomeNet.Networking.Instance.finishedReceiveMasterServerSessions -= this.Event_finishedReceiveMasterServerSessions;
    }
    private void Event_destroyingNetworking() {
        DevConsole.Log("Game received Event_destroyingNetworking");
    }
    private void Event_destroyedNetworking() {
        DevConsole.Log("Game received Event_destroyedNetworking");
    }
    /// <summary>
    /// Clears the session so all later sends are skipped. On a lost connection or a player-limit
    /// cause, a client inside a loaded level gets a message box, unless a shutdown is running or
    /// its match result is already set. Closing the box returns it to base.
    /// </summary>
    public virtual void Event_destroyedSession(HomeNet.NetSession destroyedSession, HomeNet.SessionDestroyCause cause) {
        DevConsole.Log("Game received Event_destroyedSession cause="+cause);
        if (destroyedSession != this.session)
            UnityEngine.Debug.LogError("Game (destroyedSession != session)");
        this.session = null;
        switch (cause) {
        case HomeNet.SessionDestroyCause.user_call:
        case HomeNet.SessionDestroyCause.user_exit_game:
            break;
        case HomeNet.SessionDestroyCause.failed_connection:
            UnityEngine.Debug.LogError("JoinSessionFailedTimeout shouldn't be received here");
            break;
        case HomeNet.SessionDestroyCause.kick_out:
            UnityEngine.Debug.LogError("JoinSessionFailedMaxPlayersInSession shouldn't be received here");            
            break;
        case HomeNet.SessionDestroyCause.lost_connection:
        case HomeNet.SessionDestroyCause.max_players_count:
            // MultiplierGame is not destroyed (DontDestroyOnLoad)            
            if (levelLoaded && !this.IsServer() && !insideShutdown && !IsLocalPlayerVictoryOrDefeat())
                Mission_UI.MessageBox(Trl.Get("tNetDisconnedtedFromServerInGame"), false, new CallableAction<bool>(this.OnClosedDisconnectedMessage));
            break;
        }
    }
    private void Event_joinSessionCompleted(HomeNet.NetSession session) {
        DevConsole.Log("Game received Event_joinSessionCompleted");
    }
    /// <summary>
    /// Only promotes this peer; isServer is never cleared here. After the match starts, the server
    /// enables migration in StepSendStartingLevel.
    /// </summary>
    private void Event_hostMigrated(HomeNet.NetSession session, short newHostID) {
        DevConsole.Log("Game received Event_hostMigrated newHostID=" + newHostID);

        MultiplayerPlayer player = GetLocalPlayer();
        if (player != null && newHostID == player.networkNum) {
            this.isServer = true;
            DevConsole.Log("localPlayer is new server");
        }

        PlayerMulti.OnMultiplayerHostMigrated();
    }
    private void Event_playerJoined(HomeNet.NetSession session, short playerID) {
        DevConsole.Log("Game received Event_playerJoined playerID=" + playerID);
    }
    /// <summary>
    /// Drops the leaver and its party's ships. During play a notice shows, for 4 while the local
    /// match runs and 2 once it has ended. A leave after loading began but before the start waives
    /// the leaving penalty. The server then tells everyone to remove the player and rebroadcasts
    /// the roster. Before the level load that rebroadcast also reassigns parties.
    /// </summary>
    private void Event_playerDisconnected(HomeNet.NetSession session, short playerID, HomeNet.SessionDestroyCause cause) {
        DevConsole.Log("Game received Event_playerDisconnected playerID=" + playerID + " cause=" + cause);
        int playerNum = (int)playerID;
        for (int q = 0; q < this.players.Count; q++) {
            if (this.players[q].networkNum == playerNum) {                
                if (levelLoaded)
                    Mission_UI.MessageInfo(Trl.GetFormat("tNetPlayerLeftInGame", this.players[q].name), !IsLocalPlayerVictoryOrDefeat() ? 4 : 2, true);
                ShipsManager.RemovePartyShips(this.players[q].party);
                this.players.RemoveAt(q);                
                break;
            }
        }        
        if (loadingLevel || levelLoaded)
            if (!gameStarted)
                playerDisconnectedBeforeGameStarted = true;
        if (this.IsServer()) {
            DevConsole.Log("  sending OnRemovedPlayer " + playerID);
            // Single int payload, read back by Receive_OnRemovedPlayer.
            this.sendStream.ClearWrite(playerNum);            
            if (session != null)
                session.SendR(HomeNet.SendTarget.Everybody, MultiplayerPacketType.OnRemovedPlayer, this.sendStream);
        }        
        if (this.IsServer()) {
            this.SendPlayerInfo();
            if (MultiplayerSession.instance)
                MultiplayerSession.instance.OnGameChangedPlayers();
        }
    }    
    private void Event_customLog(HomeNet.DebugLevel level, string log) {
        // Only messages whose level compares at or below WARNING are forwarded, and only while the
        // developer console is logging.
        if (DevConsole.IsLogging()) {
            if (level <= HomeNet.DebugLevel.WARNING)
                DevConsole.Log(log);
        }
    }
    private void Event_receivedMasterServerSession(HomeNet.NetSessionInfo session) {
        DevConsole.Log("Game received Event_receivedMasterServerSession");
    }
    private void Event_finishedReceiveMasterServerSessions(bool timeout, bool _haveMoreSessions, int _versionDiff) {
        DevConsole.Log("Game received Event_finishedReceiveMasterServerSessions");
    }
    /// <summary>
    /// The stream is attached only for this call. Each handler reads its fields in the order the
    /// sender wrote them, and packet types not listed are ignored. Handlers take the player number
    /// from the payload, not from fromPlayerID.
    /// </summary>
    private void Event_receivePacket(HomeNet.NetSession session, short fromPlayerID, sbyte fromChannelID, short packetType, byte[] data) {
        this.recvStream.Attach(data);
        switch(packetType) {
        case MultiplayerPacketType.PlayerInfo:
            this.Receive_SetPlayerInfo(fromPlayerID, this.recvStream);
            break;
        case MultiplayerPacketType.GameConfig:
            this.Receive_SetGameConfig(fromPlayerID, this.recvStream);
            break;
        case MultiplayerPacketType.LoadLevel:
            this.Receive_LoadLevel(fromPlayerID, this.recvStream);
            break;
        case MultiplayerPacketType.OnSetControlledShip:
            this.Receive_OnSetControlledShip(fromPlayerID, this.recvStream);
            break;
        case MultiplayerPacketType.OnRemovedPlayer:
            this.Receive_OnRemovedPlayer(fromPlayerID, this.recvStream);
            break;
        case MultiplayerPacketType.PlayerStartingLevel:
            this.Receive_SetPlayerStartingLevel(fromPlayerID, this.recvStream);
            break;
        case MultiplayerPacketType.PlayerEventsPacket:
            this.Receive_SetPlayerEventsPacket(fromPlayerID, this.recvStream);
            break;
        case MultiplayerPacketType.PlayerPositionsPacket:
            this.Receive_SetPlayerPositionsPacket(fromPlayerID, this.recvStream);
            break;
        case MultiplayerPacketType.PlayerLostShips:
            this.Receive_SetPlayerLostShips(fromPlayerID, this.recvStream);
            break;
        case MultiplayerPacketType.PlayerDefeat:
            this.Receive_SetPlayerDefeat(fromPlayerID, this.recvStream);
            break;
        case MultiplayerPacketType.PlayerVictory:
            this.Receive_SetPlayerVictory(fromPlayerID, this.recvStream);
            break;
        case MultiplayerPacketType.ThrowBarrel:
            this.Receive_SetThrowBarrel(fromPlayerID, this.recvStream);
            break;
        case MultiplayerPacketType.DestroyShip:
            this.Receive_SetDestroyedShip(fromPlayerID, this.recvStream);
            break;
        case MultiplayerPacketType.DestroyBarrelTrap:
            this.Receive_SetDestroyedBarrelTrap(fromPlayerID, this.recvStream);
            break;
        case MultiplayerPacketType.Rum:
            this.Receive_SetUsesRum(fromPlayerID, this.recvStream);
            break;
        case MultiplayerPacketType.MoveMortar:
            this.Receive_MoveMortar(fromPlayerID, this.recvStream);
            break;
        case MultiplayerPacketType.DealtDamage:
            this.Receive_SetDealtDamage(fromPlayerID, this.recvStream);
            break;
        case MultiplayerPacketType.Chat:
            this.Receive_Chat(fromPlayerID, this.recvStream);
            break;
        case MultiplayerPacketType.CheckCheatingValues:
            this.Receive_CheckCheatingValues(fromPlayerID, this.recvStream);
            break;
        case MultiplayerPacketType.DetectedCheatingPlayer:
            this.Receive_DetectedCheatingPlayer(fromPlayerID, this.recvStream);
            break;
        case MultiplayerPacketType.UsedRepair:
            this.Receive_UsedRepair(fromPlayerID, this.recvStream);
            break;
        case MultiplayerPacketType.RequestingRevenge:
            this.Receive_RequestingRevenge(fromPlayerID, this.recvStream);
            break;
        case MultiplayerPacketType.PrepareStartRevenge:
            this.Receive_PrepareStartRevenge(fromPlayerID, this.recvStream);
            break;
        case MultiplayerPacketType.ReadyStartRevenge:
            this.Receive_ReadyStartRevenge(fromPlayerID, this.recvStream);
            break;            
        }
        this.recvStream.Detach();
    }    
    
    // Player info
    private void OnClosedDisconnectedMessage(bool result) {
        // The box result is ignored; closing it always returns to base with the Disconnected
        // reason.
        StartCoroutine(Mission_UI.Instance().BackFromMissionToBase(eBackFromMulti.Disconnected));
    }
    /// <summary>
    /// The server is the one source of roster truth. Before the level load it reassigns parties,
    /// then sends every player entry and the config to everybody. Once loading starts, parties stay
    /// fixed, because ships are looked up by party. A client only reports its own entry, and the
    /// server's SetPlayerInfo rebroadcasts it.
    /// </summary>
    public virtual void SendPlayerInfo() {
        if (this.IsServer()) {
            if (!this.loadingLevel && !this.levelLoaded)
                UpdateParties();   
            for (int q = 0; q < this.players.Count; q++)
                this.SendPlayerInfo(this.players[q], HomeNet.SendTarget.Everybody);
            if (this.gameConfig != null)
                this.SendGameConfig(this.gameConfig, HomeNet.SendTarget.Everybody);
        } else {
            MultiplayerPlayer player = GetLocalPlayer();
            if (player != null)
                this.SendPlayerInfo(player, HomeNet.SendTarget.Sender);
        }
    }
    /// <summary>
    /// Ships are packed as "type|localIndex|uid|save" joined by ";", for example
    /// "2|0|15|x;3|1|16|y". A save string must therefore not contain either separator, or
    /// SetPlayerInfo drops the entry. The field order here must match Receive_SetPlayerInfo.
    /// </summary>
    public virtual void SendPlayerInfo(MultiplayerPlayer player, HomeNet.SendTarget sendTarget) {        
        string selectedShips = string.Empty;
        for (int q = 0; q < player.selectedShips.Count; q++) {
            if (selectedShips.Length > 0)
                selectedShips = selectedShips + ";";
            selectedShips = selectedShips + string.Empty + (int)player.selectedShips[q].type + "|" + player.selectedShips[q].localIndex + "|" + player.selectedShips[q].uid + "|" + player.selectedShips[q].save;
        }
        // The current holdRand is sent, and the receiver stores it as both holdRand and
        // initHoldRand. The unchecked uint-to-int cast keeps all 32 bits, so values above
        // int.MaxValue come back intact after the receiver casts them back.
        int initHoldRandInt = (int)player.holdRand;
        DevConsole.Log("Send SetPlayerInfo " + player.networkNum + " " + player.name + " " + (int)player.party + " " + (int)player.team + " " + selectedShips + " " + player.isReady + " " + player.holdRand);
        this.sendStream.ClearWrite(player.networkNum, player.name, player.accountUID, (int)player.party, (int)player.team, selectedShips, player.isReady, initHoldRandInt);
        if (this.session != null)
            this.session.SendR(sendTarget, MultiplayerPacketType.PlayerInfo, this.sendStream);
    }    
    public virtual void Receive_SetPlayerInfo(short fromPlayerID, HomeNet.NetByteStream stream)  {
        int playerNum = stream.Read<int>();
        string name = stream.Read<string>();
        uint accountUID = stream.Read<uint>();
        int party = stream.Read<int>();
        int team = stream.Read<int>();
        string selectedShips = stream.Read<string>();
        bool isReady = stream.Read<bool>();
        int holdRand = stream.Read<int>();
        this.SetPlayerInfo(playerNum, name, accountUID, party, team, selectedShips, isReady, holdRand);
    }
    /// <summary>
    /// Unknown numbers become new entries, inserted so the roster stays sorted by networkNum.
    /// Example: numbers [0, 2, 5] plus a new 3 inserts at index 2. Every field is then overwritten,
    /// including the random seed and the ship list, which is rebuilt from scratch. This also runs
    /// for the local player's own entry when the server rebroadcasts it.
    /// </summary>
    public virtual void SetPlayerInfo(int networkNum, string name, uint accountUID, int party, int team, string selectedShips, bool isReady, int holdRand)  {       
        DevConsole.Log("received SetPlayerInfo " + networkNum + " " + name + " " + party + " " + team + " " + selectedShips + " " + isReady + " " + holdRand);
        MultiplayerPlayer player = this.FindPlayer(networkNum);
        bool isNewPlayer = false;
        if (player == null) {
            player = new MultiplayerPlayer();
            player.networkNum = networkNum;            
            int newNumIndex = 0;
            for (newNumIndex = 0; newNumIndex < this.players.Count; newNumIndex++) {
                if (networkNum < this.players[newNumIndex].networkNum)
                    break;
            }
            if (newNumIndex < this.players.Count)
                this.players.Insert(newNumIndex, player);
            else
                this.players.Add(player);
            isNewPlayer = true;
        }
        player.name = name;
        player.accountUID = accountUID;
        player.party = (eParty)party;
        player.team = (MultiplayerTeam)team;
        player.isReady = isReady;
        player.holdRand = player.initHoldRand = (uint)holdRand;                 
        player.selectedShips.Clear();
        if (selectedShips.Length > 0) {
            // A malformed number inside a four-field entry makes int.Parse throw. Entries with any
            // other field count are skipped.
            string[] selectedIndexes = selectedShips.Split(";"[0]);
            int q = 0;            
            for (q = 0; q < selectedIndexes.Length; q++) {
                string[] shipInfo = selectedIndexes[q].Split("|"[0]);
                if (shipInfo.Length == 4) {
                    MultiplayerShipInfo info = new MultiplayerShipInfo();
                    info.type = (eShipType)int.Parse(shipInfo[0]);
                    info.localIndex = int.Parse(shipInfo[1]);
                    info.uid = int.Parse(shipInfo[2]);
                    info.save = shipInfo[3];
                    player.selectedShips.Add(info);
                }
            }
        }        
        if (MultiplayerSession.instance)
            MultiplayerSession.instance.OnGameChangedPlayers();
        // Only the server rebroadcasts. Clients never answer a received PlayerInfo, so client and
        // server cannot echo packets back and forth. A new player is team-balanced first, without
        // its own send, so a single broadcast carries the result.
        if (this.IsServer()) {   
            if (isNewPlayer)             
                this.UpdateNewPlayerTeam(player, false);
            this.SendPlayerInfo();             
        }
    }

    // Game config
    public virtual void SendGameConfig(MultiplayerGameConfig config, HomeNet.SendTarget sendTarget) {
        // Only these six fields travel, and the local ship and name in the config stay per-peer.
        // The order must match Receive_SetGameConfig.
        DevConsole.Log("SendGameConfig " + config.hour + " " + config.allowStorm + " " + config.map + " " + config.playersCount + " " + config.gameType + " " + config.onlyLANSession); 
        this.sendStream.ClearWrite(config.hour, config.allowStorm, config.map, config.playersCount, (int)config.gameType, config.onlyLANSession);
        if (this.session != null)
            this.session.SendR(sendTarget, MultiplayerPacketType.GameConfig, this.sendStream);        
    }
    public virtual void Receive_SetGameConfig(short fromPlayerID, HomeNet.NetByteStream stream) {
        int hour = stream.Read<int>();
        bool allowStorm = stream.Read<bool>();
        int map = stream.Read<int>();
        int playersCount = stream.Read<int>();
        int gameType = stream.Read<int>();
        bool onlyLANSession = stream.Read<bool>();
        this.SetGameConfig(hour, allowStorm, map, playersCount, gameType, onlyLANSession);
    }
    /// <summary>
    /// Creates the config on a peer that has not run Init, so clients can hold the server's
    /// settings before the match starts.
    /// </summary>
    public virtual void SetGameConfig(int hour, bool allowStorm, int map, int playersCount, int gameType, bool onlyLANSession){
        if (gameConfig == null)
            gameConfig = new MultiplayerGameConfig();
        gameConfig.hour = hour;
        gameConfig.allowStorm = allowStorm;
        gameConfig.map = map;
        gameConfig.playersCount = playersCount;
        gameConfig.gameType = (eMultiGameType)gameType;
        gameConfig.onlyLANSession = onlyLANSession;
        DevConsole.Log("Received gameConfig " + gameConfig.hour + " " + gameConfig.allowStorm + " " + gameConfig.map + " " + gameConfig.playersCount + " " + gameConfig.gameType + " " + gameConfig.onlyLANSession);
    }
    /// <summary>
    /// Per-player sequence. Each call multiplies and adds on the uint seed, wrapping modulo 2^32,
    /// and returns bits 16 to 30, so results are 0..32767. Example: seed 0 becomes 2531011, and
    /// 2531011 &gt;&gt; 16 = 38. An unknown player gives 0 and advances nothing. Peers that share a
    /// seed agree only if they make the same calls in the same order.
    /// </summary>
    public virtual int Rand(int networkNum) {
        MultiplayerPlayer p = this.FindPlayer(networkNum);
        if (p == null) {
            return 0;
        } else {
            p.holdRand = p.holdRand * 214013 + 2531011;
            return (int)((p.holdRand >> 16) & 32767);
        }
    }
    /// <summary>
    /// Same step on the game-wide seed that LoadLevel set from the server's value.
    /// </summary>
    public virtual int Rand() {
        holdRand = holdRand * 214013 + 2531011;
        return (int)((holdRand >> 16) & 32767);
    }

    public virtual void StartGame() {
        this.StartGame(false);
    }

    /// <summary>
    /// Needs every player ready and at least two players, and only the server acts. It stops new
    /// joins, marks loading, picks one shared seed 0..32766, and sends the level name, seed and
    /// revenge flag. The actual load runs in Receive_LoadLevel wherever the packet arrives.
    /// </summary>
    public virtual void StartGame(bool revenge){
        if (!this.AreAllPlayersReady())
            return;
        if (players.Count <= 1)
            return;
        if (this.IsServer()) {
            if (this.session != null)
                this.session.DisableNewPlayers();
            this.loadingLevel = true;
            int rand = UnityEngine.Random.Range(0, 32767);
            sendStream.ClearWrite(LoadingLevel.levelGame, rand, revenge);
            if (this.session != null)
                this.session.SendR(HomeNet.SendTarget.ClientOnly, MultiplayerPacketType.LoadLevel, sendStream);
        }
    }
    public virtual void Receive_LoadLevel(short fromPlayerID, HomeNet.NetByteStream stream) {
        string levelname = stream.Read<string>();
        int rand = stream.Read<int>();
        bool revenge = stream.Read<bool>();
        // The reset must come before restartingRevenge is set, because ResetAllOnRestart itself
        // clears that flag. The flag then stays set until AfterLoadLevelCallback.
        if (revenge) {
            ResetAllOnRestart();
            restartingRevenge = true;
        }
        this.LoadLevel(levelname, rand);
    }
    public virtual void LoadLevel(string level, int rand){
        DevConsole.Clear();
        // Seeding from the server's value makes Rand() produce the same sequence on every peer
        // after the load.
        this.holdRand = (uint)rand;
        this.loadingLevel = true;
        Map.OnLoadingMultiplayerLevel();
        LoadingLevel.LoadLevel(level, true, this.AfterLoadLevelCallback);
    }
    public virtual void AfterLoadLevelCallback() {
        // Tells every object found in the new scene that the networked level is ready. Objects
        // that have no OnNetworkLoadedLevel handler are skipped without error.
        GameObject[] gameObjects = (GameObject[])FindObjectsOfType(typeof(GameObject));
        for (int q = 0; q < gameObjects.Length; q++)
            gameObjects[q].SendMessage("OnNetworkLoadedLevel", SendMessageOptions.DontRequireReceiver);
        this.loadingLevel = false;
        this.levelLoaded = true;
        // The waiting notice appears only if the start handshake has not finished within half a
        // second.
        StartCoroutine(ShowWaitingForOtherPlayersInfo());
        DevConsole.Log("Level loaded, players:");
        for (int q = 0; q < this.players.Count; q++) {
            DevConsole.Log("netNum=" + this.players[q].networkNum + " name=" + this.players[q].name + " team=" + this.players[q].team + " party=" + this.players[q].party);
            UnityEngine.Debug.Log("netNum=" + this.players[q].networkNum + " name=" + this.players[q].name + " team=" + this.players[q].team + " party=" + this.players[q].party);
        }
        if (restartingRevenge)
            restartingRevenge = false;
    }

    public virtual void AfterPlayerStartMissionMulti() {
        // PvP game area
        GameObject areaMinGo = GameObject.FindWithTag("Area_Min");
        // The marker objects are only read for their positions and then destroyed. A scene without
        // them keeps the previous or default bounds.
        if (areaMinGo) {
            gameAreaMin = areaMinGo.transform.position;
            GameObject.Destroy(areaMinGo);
        } else
            UnityEngine.Debug.LogError("Multiplayer Area_Min tag object missing");
        GameObject areaMaxGo = GameObject.FindWithTag("Area_Max");
        if (areaMaxGo) {
            gameAreaMax = areaMaxGo.transform.position;
            GameObject.Destroy(areaMaxGo);
        } else
            UnityEngine.Debug.LogError("Multiplayer Area_Max tag object missing");

        float tempCoord;
        // Swapping makes min ≤ max on each axis, whichever marker sits where in the scene. The
        // checks below rely on that ordering.
        if (gameAreaMin.x > gameAreaMax.x) {
            tempCoord = gameAreaMin.x;
            gameAreaMin.x = gameAreaMax.x;
            gameAreaMax.x = tempCoord;
        }
        if (gameAreaMin.z > gameAreaMax.z) {
            tempCoord = gameAreaMin.z;
            gameAreaMin.z = gameAreaMax.z;
            gameAreaMax.z = tempCoord;
        }

        GameObject allowedAreaLimitObjects = new GameObject("MultiplayerAllowedAreaLimitObjects");
        float dist;
        float i;
        GameObject go = null;
        // x go through z objects        
        dist = (gameAreaMax.x - gameAreaMin.x) / Mathf.RoundToInt((gameAreaMax.x - gameAreaMin.x) / allowedAreaLimitObjectDist);
        // Props on both z edges cover every step from min.x to max.x, corners included. The +1
        // tolerance keeps the last prop at max.x despite float error building up in i.
        for (i = gameAreaMin.x; i <= gameAreaMax.x + 1; i += dist) {
            // z from min
            go = (GameObject)Instantiate(allowedAreaLimitObject, new Vector3(i, gameAreaMin.y, gameAreaMin.z), Quaternion.Euler(0, 0, 0));
            go.transform.parent = allowedAreaLimitObjects.transform;

            // z from max
            go = (GameObject)Instantiate(allowedAreaLimitObject, new Vector3(i, gameAreaMin.y, gameAreaMax.z), Quaternion.Euler(0, 180, 0));
            go.transform.parent = allowedAreaLimitObjects.transform;
        }
        
        dist = (gameAreaMax.z - gameAreaMin.z) / Mathf.RoundToInt((gameAreaMax.z - gameAreaMin.z) / allowedAreaLimitObjectDist);
        // Starting one step in and stopping one step short skips the corners the x loop already
        // placed. With 30 segments, the x loop places 31 positions per edge and this loop 29.
        for (i = gameAreaMin.z + dist; i <= gameAreaMax.z - dist + 1; i += dist) {
            // x from min
            go = (GameObject)Instantiate(allowedAreaLimitObject, new Vector3(gameAreaMin.x, gameAreaMin.y, i), Quaternion.Euler(0, 90, 0));
            go.transform.parent = allowedAreaLimitObjects.transform;

            // x from max
            go = (GameObject)Instantiate(allowedAreaLimitObject, new Vector3(gameAreaMax.x, gameAreaMin.y, i), Quaternion.Euler(0, 270, 0));
            go.transform.parent = allowedAreaLimitObjects.transform;
        }
    }
    public virtual bool IsPointOutsideAllowedArea(Vector3 pos) {
        return IsPointOutsideAllowedArea(pos, new Vector3(0, 0, 0));
    }
    /// <summary>
    /// Positions are shifted back by the world offset before comparing with the bounds. A positive
    /// margin shrinks the area: with min.x = -1500 and margin.x = 100, any x below -1400 counts as
    /// outside.
    /// </summary>
    public virtual bool IsPointOutsideAllowedArea(Vector3 pos, Vector3 margin) {
        pos.x -= CameraMovement.worldOffset.x;
        pos.z -= CameraMovement.worldOffset.z;
        return (pos.x < gameAreaMin.x + margin.x || pos.x > gameAreaMax.x - margin.x || 
                pos.z < gameAreaMin.z + margin.z || pos.z > gameAreaMax.z - margin.z);
    }
    public virtual Vector3 GetAllowedAreaSize() {
        return new Vector3(gameAreaMax.x - gameAreaMin.x, 0, gameAreaMax.z - gameAreaMin.z);
    }
    /// <summary>
    /// Uses a 10-unit hysteresis band. The timer starts only beyond bounds + 10 and clears only
    /// inside bounds - 10, and in between the previous state holds. Example with max.x 1500: x =
    /// 1512 starts it, 1495 keeps it, and 1489 clears it. A dead ship, no ship, or a finished match
    /// also clears it.
    /// </summary>
    public virtual void CheckPlayerOutsideAllowedArea() {        
        if (!gameStarted)
            return;
        if (!IsLocalPlayerVictoryOrDefeat() && ShipControl.GetShip() && ShipControl.GetShip().IsAlive()) {
            Vector3 shipPos = ShipControl.GetShip().gameObject.transform.position;
            shipPos.x -= CameraMovement.worldOffset.x;
            shipPos.z -= CameraMovement.worldOffset.z;
            float checkBorderDist = 10f; 
            // avoid too fast switching
            if (shipPos.x < gameAreaMin.x - checkBorderDist || shipPos.x > gameAreaMax.x + checkBorderDist ||
                shipPos.z < gameAreaMin.z - checkBorderDist || shipPos.z > gameAreaMax.z + checkBorderDist) {
                if (startTimeOutsideAllowedArea == 0) {
                    startTimeOutsideAllowedArea = Time.time;
                }
            }
            if (shipPos.x > gameAreaMin.x + checkBorderDist && shipPos.x < gameAreaMax.x - checkBorderDist &&
                shipPos.z > gameAreaMin.z + checkBorderDist && shipPos.z < gameAreaMax.z - checkBorderDist) {
                startTimeOutsideAllowedArea = 0;
            }
        } else {
            startTimeOutsideAllowedArea = 0;
        }

        if (startTimeOutsideAllowedArea > 0) {            
            // Example: with a 10 second limit and 3.4 seconds spent outside, timeLeft is 6.6 and
            // the warning shows 7.
            float timeLeft = MultiplayerConfig.outsideAllowedAreaMaxTimeSec - (Time.time - startTimeOutsideAllowedArea);
            if (timeLeft < 0) {
                // -1 stops the hull hit from repeating and hides the warning on the following
                // frames, until the ship is back inside or no longer alive.
                startTimeOutsideAllowedArea = -1;
                // The hit is large enough to sink the ship. eParty.num as the source is excluded
                // from PvP hit tracking by OnShipHit.
                ShipControl.GetShip().HitHull(100000, eParty.num);
            } else {
                Mission_UI.ShowMultiplayerWarningMessage(Trl.GetFormat("tNetPlayerOutsideAllowedArea", Mathf.RoundToInt(timeLeft).ToString()));
                showingOutsideAreaWarning = true;
            }
        } else {
            if (showingOutsideAreaWarning) {
                Mission_UI.HideMultiplayerWarningMessage();
                showingOutsideAreaWarning = false;
            }
        }
    }
    /// <summary>
    /// Runs only in PvP with the config flag on. While the out-of-area warning is showing, it
    /// resets and returns, so the two warnings never compete for the same message slot. No ship or
    /// a finished match clears the timer and its warning.
    /// </summary>
    public virtual void CheckPvPAvoidingFight() {
        if (GetGameConfig().gameType != eMultiGameType.eMultiGameTypePvP || !useCheckPvPAvoiding) 
            return;
        if (showingOutsideAreaWarning) {
            avoidingTimeSum = 0;
            showingAvoidingWarning = false;
            return;
        }
        // Check if team avoiding from all enemies        
        Ship ship = ShipControl.GetShip();
        if (!ship || IsLocalPlayerVictoryOrDefeat()) {
            avoidingTimeSum = 0;
            if (showingAvoidingWarning) {
                showingAvoidingWarning = false;
                Mission_UI.HideMultiplayerWarningMessage();
            }
            return;
        }
        // Tunables are loaded lazily on the first check with a ship. If the config gives 0 for the
        // distance, the lookup repeats on every call.
        if (minPvPDistCheckAvoiding == 0) {
            if (ShipData.tier[(int)ShipData.Get(ship.manifest.typeID).type] >= 4) {
                minPvPDistCheckAvoiding = GameConfig.GetConfigValueAsFloat("MultiplayerMinPvPDistCheckAvoiding_t4");
                minPvPAvoidingAngle = GameConfig.GetConfigValueAsFloat("MultiplayerMinPvPAvoidingAngle_t4");
                stopPvPAvoidingAngle = GameConfig.GetConfigValueAsFloat("MultiplayerStopPvPAvoidingAngle_t4");
                maxPvPAvoidTime = GameConfig.GetConfigValueAsFloat("MultiplayerMaxPvPAvoidTime_t4");
                warnPvPAvoidTime = GameConfig.GetConfigValueAsFloat("MultiplayerWarnPvPAvoidTime_t4");
            } else {
                minPvPDistCheckAvoiding = GameConfig.GetConfigValueAsFloat("MultiplayerMinPvPDistCheckAvoiding");
                minPvPAvoidingAngle = GameConfig.GetConfigValueAsFloat("MultiplayerMinPvPAvoidingAngle");
                stopPvPAvoidingAngle = GameConfig.GetConfigValueAsFloat("MultiplayerStopPvPAvoidingAngle");
                maxPvPAvoidTime = GameConfig.GetConfigValueAsFloat("MultiplayerMaxPvPAvoidTime");
                warnPvPAvoidTime = GameConfig.GetConfigValueAsFloat("MultiplayerWarnPvPAvoidTime");
            }
        }

        bool enemyFound = false;
        bool avoidingAllEnemies = true;        
        // Cosine of the angle in degrees. Example: 60° gives 0.5, so an enemy 45° off the bow (dot
        // ≈ 0.707) is inside the cone. After a frame of avoiding, minPvPAvoidingAngle applies;
        // otherwise stopPvPAvoidingAngle applies.
        float minPvPAvoidingDot = Mathf.Cos(((lastAvoidingAllEnemies) ? minPvPAvoidingAngle : stopPvPAvoidingAngle) * 2 * Mathf.PI / 360);

        Ship[] ships = ShipsManager.GetAllShips();
        for (int q = 0; q < ships.Length; q++) {
            if (ships[q] != null && ships[q].IsAlive() && ships[q].party != ship.party && ships[q].party != eParty.whiteFlag && ArePartiesEnemies(ship.party, ships[q].party)) {
                enemyFound = true;
                // Calc dist to enemy            
                float distEnemy = (ships[q].transform.position - ship.transform.position).magnitude;
                // Calc enemy direction from player
                Vector3 fromEnemyDir = (ships[q].transform.position - ship.transform.position).normalized;
                // Calc player direction relative to ground
                Vector3 shipDir = ship.transform.TransformDirection(Vector3.forward);
                // get dot product
                float dot = Vector3.Dot(shipDir, fromEnemyDir);
                DevConsole.SetLogLine("dist="+distEnemy+" dot="+dot);
                // While avoiding, facing any enemy inside the cone at any distance ends it. While
                // not avoiding, staying engaged needs an enemy both inside the cone and closer
                // than minPvPDistCheckAvoiding. A far or off-axis enemy starts the avoiding count.
                if ((lastAvoidingAllEnemies) ? dot > minPvPAvoidingDot : (distEnemy < minPvPDistCheckAvoiding && dot > minPvPAvoidingDot)) {
                    avoidingAllEnemies = false;
                    break;
                }
            }
        }
        // With no living enemy ship at all, avoiding cannot be judged, so the timer and warning
        // clear and the stored state is left unchanged.
        if (!enemyFound) {
            avoidingTimeSum = 0;
            if (showingAvoidingWarning) {
                showingAvoidingWarning = false;
                Mission_UI.HideMultiplayerWarningMessage();
            }
            return;
        }

        // reset shoot/hit timer
        if (lastPvPHitTime > 0) {
            avoidingTimeSum = 0;
            lastPvPHitTime = 0;
        }
        if (lastPvPShootTime > 0) {
            avoidingTimeSum = 0;
            lastPvPShootTime = 0;
        }

        lastAvoidingAllEnemies = avoidingAllEnemies;
        if (avoidingAllEnemies) {
            // The count adds frame time while avoiding. Past warnPvPAvoidTime a countdown shows,
            // for example 60 - 45.3 giving "15". Past maxPvPAvoidTime the ship is hit every frame
            // until the count resets.
            avoidingTimeSum += Time.deltaTime;
            
            if (avoidingTimeSum > maxPvPAvoidTime) {
                ShipControl.GetShip().HitHull(100000, eParty.num);
                showingAvoidingWarning = true;
                Mission_UI.ShowMultiplayerWarningMessage(Trl.GetFormat("tNetPlayerAvoidFightWarning", "0"));
            } else if (avoidingTimeSum > warnPvPAvoidTime) {
                showingAvoidingWarning = true;
                Mission_UI.ShowMultiplayerWarningMessage(Trl.GetFormat("tNetPlayerAvoidFightWarning", Mathf.RoundToInt(maxPvPAvoidTime - avoidingTimeSum).ToString()));
            } else {
                if (showingAvoidingWarning) {
                    showingAvoidingWarning = false;
                    Mission_UI.HideMultiplayerWarningMessage();
                }
            }
        } else {
            avoidingTimeSum = 0;
            if (showingAvoidingWarning) {
                showingAvoidingWarning = false;
                Mission_UI.HideMultiplayerWarningMessage();
            }
        }
    }
    public virtual void OnShipShoot(Ship ship) {
        // Only shots from the locally controlled ship in PvP count toward resetting the avoiding
        // timer.
        if (ship == ShipControl.GetShip() && GetGameConfig().gameType == eMultiGameType.eMultiGameTypePvP)
            lastPvPShootTime = Time.time;
    }
    public virtual void OnShipHit(eParty shipParty, eParty hitByParty) {
        if (!ShipControl.GetShip())
            return;
        // Counts only real, different, hostile parties, one of which is the local ship's, in PvP.
        // The eParty.num source used by the forced hull hits here never resets the timer.
        if (shipParty != eParty.num && hitByParty != eParty.num && shipParty != hitByParty && ArePartiesEnemies(shipParty, hitByParty))
            if (shipParty == ShipControl.GetShip().party || hitByParty == ShipControl.GetShip().party)
                if (GetGameConfig().gameType == eMultiGameType.eMultiGameTypePvP)
                    lastPvPHitTime = Time.time;
    }
    /// <summary>
    /// The half-second delay lets a fast start handshake finish first, so the notice does not flash
    /// briefly.
    /// </summary>
    public virtual System.Collections.IEnumerator ShowWaitingForOtherPlayersInfo() {
        yield return new WaitForSeconds(0.5f);
        if (!this.gameStarted) {
            Mission_UI.MessageInfo(Trl.Get("tNetStartWaitingForOtherPlayers"), 0, false);
            showingWaitForOtherPlayersInfo = true;
        }
    }
    /// <summary>
    /// Start handshake, sent about every 0.3 seconds until the start. A peer sends 1 while some
    /// other player has not yet reported, and 2 once every other player reported at least 1; on 2
    /// it starts itself. Example: A loads and sends 1, B sees A and sends 2 and starts, then A sees
    /// B and sends 2 and starts. A lone player starts at once.
    /// </summary>
    public virtual void StepSendStartingLevel() {
        if (this.levelLoaded && !this.gameStarted) {
            if (Time.time - this.startingLastPackedTime > 0.3f) {
                this.startingLastPackedTime = Time.time;
                int startingDone = 2;
                for (int q = 0; q < this.players.Count; q++) {
                    if (this.players[q].networkNum != this.LocalPlayerNum() && this.players[q].startingLevel < 1) {
                        startingDone = 1;
                        break;
                    }
                }
                this.sendStream.ClearWrite(this.LocalPlayerNum(), startingDone);
                if (this.session != null)
                    this.session.SendR(HomeNet.SendTarget.Everybody, MultiplayerPacketType.PlayerStartingLevel, this.sendStream);
                if (startingDone == 2) {
                    DevConsole.Log("Set gameStarted");
                    this.gameStarted = true;
                    if (this.showingWaitForOtherPlayersInfo) {
                        this.showingWaitForOtherPlayersInfo = false;
                        Mission_UI.MessageInfo(string.Empty, 0, false);
                    }
                    // The server enables host migration only after the start, so the host cannot
                    // move while players are still loading.
                    if (this.IsServer() && this.session != null)
                        this.session.EnableHostMigration();

                    // Copies references, so a later disconnect removes a player from players but
                    // not from this snapshot.
                    this.allPlayersOnStart = new MultiplayerPlayer[this.players.Count];
                    for (int q = 0; q < this.players.Count; q++)
                        this.allPlayersOnStart[q] = this.players[q];
                }
            }
        }
    }

    public virtual void Update() {
        // The handshake runs before packet sending, so game packets go out in the same frame
        // gameStarted turns true.
        this.StepSendStartingLevel();
        this.StepSendGamePackets();
        this.StepControlledShip();

        // The master server IDs may appear after the session starts, so they are polled until they
        // are nonzero and then kept.
        if (this.masterServerSessionID == 0 && this.session != null && this.session.GetSessionInfo().masterServerSessionID != 0) {
            this.masterServerSessionID = this.session.GetSessionInfo().masterServerSessionID;
            this.masterServerSessionKey = this.session.GetSessionInfo().masterServerSessionKey;
        }

        // Frame time counts only after the start, so the stat check goes out once, a little over
        // three seconds into the match.
        if (!wasSendCheatingCheckValues && gameStarted) {
            sendCheatingCheckValuesDelay += Time.deltaTime;
            if (sendCheatingCheckValuesDelay > 3) {
                wasSendCheatingCheckValues = true;
                SendCheatingCheckValues();
            }
        }

        if (IsServer() || IsClient()) {
            CheckPlayerOutsideAllowedArea();
            CheckPvPAvoidingFight();
        }
    }
    public virtual void LateUpdate() {
        StepStartRevenge();        
    }
    public virtual void StepControlledShip() {
        if (!gameStarted)
            return;
        // Announces each change of controlled ship by its multiplayer ID, or -1 when there is
        // none, so other peers can resolve it with GetPlayerControlledShip.
        if (ShipControl.GetShip() != lastControlledShip) {
            lastControlledShip = ShipControl.GetShip();
            sendStream.ClearWrite(LocalPlayerNum(), (!lastControlledShip) ? -1 : lastControlledShip.multiplayerID);
            if (this.session != null)
                session.SendR(HomeNet.SendTarget.ClientOnly, MultiplayerPacketType.OnSetControlledShip, sendStream);
        }
    }
    public virtual void Receive_OnSetControlledShip(short fromPlayerID, HomeNet.NetByteStream stream) {
        int playerNum = stream.Read<int>();
        int shipID = stream.Read<int>();
        this.OnSetControlledShip(playerNum, shipID);
    }
    public virtual void OnSetControlledShip(int playerNum, int shipID) {
        MultiplayerPlayer player = this.FindPlayer(playerNum);
        if (player != null)
            player.controlledShipMultiplayerID = shipID;
    }
    public virtual Ship GetPlayerControlledShip(int playerNum) {
        MultiplayerPlayer player = this.FindPlayer(playerNum);
        // Ships are found by the player's party plus the announced ID, so the result is null until
        // an announcement arrives or when the ship no longer exists.
        return player == null ? null : ShipsManager.FindMultiplayerShip(player.party, player.controlledShipMultiplayerID);
    }
    public virtual void Receive_OnRemovedPlayer(short fromPlayerID, HomeNet.NetByteStream stream) {
        int playerNum = stream.Read<int>();
        this.OnRemovedPlayer(playerNum);
    }
    /// <summary>
    /// Client side of a server-announced leave: the same notice and removal as
    /// Event_playerDisconnected, without the pre-start flag or a rebroadcast.
    /// </summary>
    public virtual void OnRemovedPlayer(int networkNum) {
        DevConsole.Log("OnRemovedPlayer " + networkNum);
        for (int q = 0; q < this.players.Count; q++) {
            if (this.players[q].networkNum == networkNum) {
                if (levelLoaded)
                    Mission_UI.MessageInfo(Trl.GetFormat("tNetPlayerLeftInGame", this.players[q].name), !IsLocalPlayerVictoryOrDefeat() ? 4 : 2, true);
                ShipsManager.RemovePartyShips(this.players[q].party);
                this.players.RemoveAt(q);                
                break;
            }
        }
    }    
    public virtual void Receive_SetPlayerStartingLevel(short fromPlayerID, HomeNet.NetByteStream stream) {
        int playerNum = stream.Read<int>();
        int startingLevel = stream.Read<int>();
        this.SetPlayerStartingLevel(playerNum, startingLevel);
    }
    public virtual void SetPlayerStartingLevel(int playerNum, int startingLevel) {
        MultiplayerPlayer player = this.FindPlayer(playerNum);
        if (player != null)
            player.startingLevel = startingLevel;
    }
    /// <summary>
    /// Events go out reliably every sendGamePacketsRatio seconds, player events first and then AI
    /// events. Positions go out every frame without delivery guarantees, each with a rising packet
    /// number so receivers can drop stale ones. When a packet went out this frame, queued damage is
    /// sent along right away.
    /// </summary>
    public virtual void StepSendGamePackets() {
        bool isSomethingSent = false;
        if (this.session == null || session.IsAnyDestroying())
            return;
        if (this.gameStarted && Time.time - this.lastEventsPacketTime > MultiplayerConfig.sendGamePacketsRatio) {
            this.lastEventsPacketTime = Time.time;
            string packetEvents = PlayerMulti.GetPacketEvents(false);
            if (!string.IsNullOrEmpty(packetEvents) && packetEvents.Length > 0) {
                this.sendStream.ClearWrite(this.LocalPlayerNum(), false, packetEvents);
                if (this.session != null)
                    this.session.SendR(HomeNet.SendTarget.Everybody, MultiplayerPacketType.PlayerEventsPacket, this.sendStream);                
            }
            packetEvents = PlayerMulti.GetPacketEvents(true);
            if (!string.IsNullOrEmpty(packetEvents) && packetEvents.Length > 0) {
                this.sendStream.ClearWrite(this.LocalPlayerNum(), true, packetEvents);
                if (this.session != null)
                    this.session.SendR(HomeNet.SendTarget.Everybody, MultiplayerPacketType.PlayerEventsPacket, this.sendStream);                                
                isSomethingSent = true;
            }
        }
        if (this.gameStarted) {
            string packetPositions = PlayerMulti.GetPacketPositions(false);
            if (!string.IsNullOrEmpty(packetPositions) && packetPositions.Length > 0) {
                this.lastPlayerPositionPacketNum++;
                this.sendStream.ClearWrite(this.LocalPlayerNum(), false, this.lastPlayerPositionPacketNum, packetPositions);
                if (this.session != null)
                    this.session.SendUO(HomeNet.SendTarget.Everybody, MultiplayerPacketType.PlayerPositionsPacket, this.sendStream);                                
                isSomethingSent = true;
            }
            packetPositions = PlayerMulti.GetPacketPositions(true);
            if (!string.IsNullOrEmpty(packetPositions) && packetPositions.Length > 0) {
                this.lastAIPositionPacketNum++;
                this.sendStream.ClearWrite(this.LocalPlayerNum(), true, this.lastAIPositionPacketNum, packetPositions);
                if (this.session != null)
                    this.session.SendUO(HomeNet.SendTarget.Everybody, MultiplayerPacketType.PlayerPositionsPacket, this.sendStream);                                
                isSomethingSent = true;
            }
        }
        this.StepSendReceivedDamage(isSomethingSent, false);
    }
    public virtual void Receive_SetPlayerEventsPacket(short fromPlayerID, HomeNet.NetByteStream stream) {
        int playerNum = stream.Read<int>();
        bool ai = stream.Read<bool>();
        string packetEvents = stream.Read<string>();
        this.SetPlayerEventsPacket(playerNum, ai, packetEvents);
    }
    /// <summary>
    /// An event payload for a player not in the roster is dropped, and an empty one is ignored.
    /// </summary>
    public virtual void SetPlayerEventsPacket(int playerNum, bool ai, string packetEvents) {
        MultiplayerPlayer player = this.FindPlayer(playerNum);
        if (player != null) {
            if (packetEvents.Length > 0)
                PlayerMulti.SetPacketEvents(player.party, ai, packetEvents);
        }
    }
    public virtual void Receive_SetPlayerPositionsPacket(short fromPlayerID, HomeNet.NetByteStream stream) { 
        int playerNum = stream.Read<int>();
        bool ai = stream.Read<bool>();
        int packetNum = stream.Read<int>();
        string packetPositions = stream.Read<string>();
        this.SetPlayerPositionsPacket(playerNum, ai, packetNum, packetPositions);
    }
    /// <summary>
    /// Only numbers above the last accepted one are applied. Example: with last = 7, packet 9
    /// applies, and a late 8 that follows is dropped. An empty payload does not advance the
    /// counter. Both sides reset their counters in ResetAllOnRestart, so numbering restarts from 1
    /// in a revenge round.
    /// </summary>
    public virtual void SetPlayerPositionsPacket(int playerNum, bool ai, int packetNum, string packetPositions) {
        MultiplayerPlayer player = this.FindPlayer(playerNum);
        if (player != null) {
            if (packetNum > (!ai ? player.lastPlayerPositionPacketNum : player.lastAIPositionPacketNum)) {
                if (packetPositions.Length > 0) {
                    if (ai)
                        player.lastAIPositionPacketNum = packetNum;
                    else
                        player.lastPlayerPositionPacketNum = packetNum;
                    PlayerMulti.SetPacketPosition(player.party, ai, packetPositions);
                }
            }
        }
    }
    public virtual bool IsLocalPlayerObserver() {
        MultiplayerPlayer player = this.GetLocalPlayer();
        return player != null ? player.lostShips : false;
    }
    /// <summary>
    /// Returns the first other player on the local team who has neither lost their ships nor been
    /// defeated and whose controlled ship can be found, or null.
    /// </summary>
    public virtual Ship GetOtherTeamShipToFollow() {
        MultiplayerPlayer localPlayer = this.GetLocalPlayer();
        if (localPlayer == null)
            return null;            
        for (int q = 0; q < players.Count; q++) {
            if (players[q] == localPlayer || players[q].team != localPlayer.team)
                continue;
            if (players[q].lostShips || players[q].defeat)
                continue;
            Ship ship = GetPlayerControlledShip(players[q].networkNum);
            if (ship)
                return ship;
        }
        return null;
    }
    /// <summary>
    /// Checks only that the player exists and has no final state yet, then sends. The state itself
    /// is set when SetPlayerLostShips handles the packet.
    /// </summary>
    public virtual void OnPlayerLostShips(int playerNum) {
        DevConsole.Log("MultiplayerGame OnPlayerLostShips playerNum=" + playerNum);
        MultiplayerPlayer player = FindPlayer(playerNum);
        if (player == null)
            return;
        if (player.lostShips || player.defeat || player.victory)
            return;
        this.sendStream.ClearWrite(playerNum);
        if (this.session != null)
            this.session.SendR(HomeNet.SendTarget.ClientOnly, MultiplayerPacketType.PlayerLostShips, this.sendStream);
    }
    public virtual void Receive_SetPlayerLostShips(short fromPlayerID, HomeNet.NetByteStream stream) {
        int playerNum = stream.Read<int>();
        this.SetPlayerLostShips(playerNum);
    }
    public virtual void SetPlayerLostShips(int playerNum) {
        DevConsole.Log("MultiplayerGame SetPlayerLostShips playerNum=" + playerNum);
        MultiplayerPlayer player = this.FindPlayer(playerNum);
        if (player == null)
            return;
        // Lost ships, defeat and victory are final states, so repeated or late reports are
        // ignored.
        if (player.lostShips || player.defeat || player.victory)
            return;
        player.lostShips = true;

        if (player == this.GetLocalPlayer()) {
            DevConsole.Log("MultiplayerGame SetPlayerLostShips -> UI, localplayerNum=" + GetLocalPlayer().networkNum);
            if (!IsLocalPlayerVictoryOrDefeat())
                Mission_UI.MultiplayerLostShips();
        }
    }
    public virtual bool IsLocalPlayerVictoryOrDefeat() {
        MultiplayerPlayer player = this.GetLocalPlayer();
        return player != null ? player.victory || player.defeat : false;
    }
    public virtual bool IsLocalPlayerVictory() {
        MultiplayerPlayer player = this.GetLocalPlayer();
        return player != null ? player.victory : false;
    }
    public virtual bool IsLocalPlayerDefeat() {
        MultiplayerPlayer player = this.GetLocalPlayer();
        return player != null ? player.defeat : false;
    }
    /// <summary>
    /// Queued damage is flushed first, so it goes out ahead of the result packet. A player who
    /// already has a result is ignored.
    /// </summary>
    public virtual void OnPlayerDefeat(int playerNum, int wonPlayersCnt, int defeatedPlayersCnt) {
        DevConsole.Log("MultiplayerGame OnPlayerDefeat playerNum=" + playerNum + " wonPlayersCnt="+wonPlayersCnt+" defeatedPlayersCnt="+defeatedPlayersCnt);
        MultiplayerPlayer player = FindPlayer(playerNum);
        if (player == null)
            return;
        if (player.defeat || player.victory)
            return;

        this.StepSendReceivedDamage(false, true);
        this.sendStream.ClearWrite(playerNum, wonPlayersCnt, defeatedPlayersCnt);        
        if (this.session != null)
            this.session.SendR(HomeNet.SendTarget.ClientOnly, MultiplayerPacketType.PlayerDefeat, sendStream);
    }
    public virtual void Receive_SetPlayerDefeat(short fromPlayerID, HomeNet.NetByteStream stream) {
        int playerNum = stream.Read<int>();
        int wonPlayersCnt = stream.Read<int>();
        int defeatedPlayersCnt = stream.Read<int>();
        this.SetPlayerDefeat(playerNum, wonPlayersCnt, defeatedPlayersCnt);
    }
    public virtual void SetPlayerDefeat(int playerNum, int wonPlayersCnt, int defeatedPlayersCnt) {
        DevConsole.Log("MultiplayerGame SetPlayerDefeat playerNum=" + playerNum + " wonPlayersCnt=" + wonPlayersCnt + " defeatedPlayersCnt=" + defeatedPlayersCnt);
        MultiplayerPlayer player = this.FindPlayer(playerNum);
        if (player == null)
            return;
        // The first result wins. A player who already won or lost keeps that result.
        if (player.defeat || player.victory)
            return;
        player.defeat = true;

        // Only the local player gets rewards, UI and analytics. Other players only have their flag
        // set.
        if (player == this.GetLocalPlayer()) {
            this.CalculateFinishMissionReward(false, wonPlayersCnt, defeatedPlayersCnt);
            Mission_UI.Defeat();
            GameAnalytics.LogMissionDefeat("Multiplayer");
        }
    }
    public virtual void OnPlayerVictory(int playerNum, int wonPlayersCnt, int defeatedPlayersCnt) {
        DevConsole.Log("MultiplayerGame OnPlayerVictory playerNum=" + playerNum + " wonPlayersCnt=" + wonPlayersCnt + " defeatedPlayersCnt=" + defeatedPlayersCnt);
        MultiplayerPlayer player = this.FindPlayer(playerNum);
        if (player == null)
            return;
        if (player.defeat || player.victory)
            return;

        this.StepSendReceivedDamage(false, true);
        this.sendStream.ClearWrite(playerNum, wonPlayersCnt, defeatedPlayersCnt);        
        if (this.session != null)
            this.session.SendR(HomeNet.SendTarget.ClientOnly, MultiplayerPacketType.PlayerVictory, sendStream);        
    }
    public virtual void Receive_SetPlayerVictory(short fromPlayerID, HomeNet.NetByteStream stream) {
        int playerNum = stream.Read<int>();
        int wonPlayersCnt = stream.Read<int>();
        int defeatedPlayersCnt = stream.Read<int>();
        this.SetPlayerVictory(playerNum, wonPlayersCnt, defeatedPlayersCnt);
    }
    public virtual void SetPlayerVictory(int playerNum, int wonPlayersCnt, int defeatedPlayersCnt) {
        DevConsole.Log("MultiplayerGame SetPlayerVictory playerNum=" + playerNum + " wonPlayersCnt=" + wonPlayersCnt + " defeatedPlayersCnt=" + defeatedPlayersCnt);
        MultiplayerPlayer player = this.FindPlayer(playerNum);
        if (player == null)
            return;
        if (player.defeat || player.victory) {
            return;
        }
        player.victory = true;

        if (player == this.GetLocalPlayer()) {
            this.CalculateFinishMissionReward(true, wonPlayersCnt, defeatedPlayersCnt);
            Mission_UI.Victory();
            GameAnalytics.LogMissionVictory("Multiplayer");
        }
    }

    /// <summary>
    /// A flagged cheater gets score -1 and no gold is computed. Otherwise damage gold is min(dealt
    /// × rate, cap), and each throw bonus is truncated on its own. Example: 2500 damage at 0.2
    /// gives 500, capped to 400. Three barrels at 12.5 add 37, since 37.5 is truncated.
    /// </summary>
    public virtual void CalculateFinishMissionReward(bool victory, int wonPlayersCnt, int defeatedPlayersCnt) {
        if (GetLocalPlayer().isDetectedCheating) {
            finishMissionScorePoints = -1;
        } else {
            float goldPerDealtDamage = GameConfig.GetConfigValueAsFloat("MultiplayerRewardGoldPerDealtDamage");
            int maxGoldFromDealtDamage = GameConfig.GetConfigValueAsInt("MultiplayerMaxRewardGoldFromDealtDamage");
            int goldPerDefeatedPlayer = GameConfig.GetConfigValueAsInt("MultiplayerRewardGoldPerDefeatedPlayer");
            float goldPerThrowBarrel = GameConfig.GetConfigValueAsFloat("MultiplayerRewardPerThrowBarrel");
            float goldPerThrowBarrelExtra = GameConfig.GetConfigValueAsFloat("MultiplayerRewardPerThrowBarrelExtra");
            float goldPerThrowOil = GameConfig.GetConfigValueAsFloat("MultiplayerRewardPerThrowOil");

            float dealtDamage = totalDealtDamage_hull + totalDealtDamage_sail + totalDealtDamage_crew;
            finishMissionDamageRewardGold = (int)Mathf.Min(dealtDamage * goldPerDealtDamage, maxGoldFromDealtDamage);
            finishMissionDamageRewardGold += (int)(throwBarrelsCount * goldPerThrowBarrel);
            finishMissionDamageRewardGold += (int)(throwBarrelsExtraCount * goldPerThrowBarrelExtra);
            finishMissionDamageRewardGold += (int)(throwOilsCount * goldPerThrowOil);

            finishMissionVictoryRewardGold = 0;
            if (victory && wonPlayersCnt > 0)
                finishMissionVictoryRewardGold += goldPerDefeatedPlayer*defeatedPlayersCnt / wonPlayersCnt;

            finishMissionTotalRewardGold = finishMissionDamageRewardGold + finishMissionVictoryRewardGold;

            // A defeat leaves the score unchanged, which is 0 unless cheating already set it to
            // -1.
            if (victory)
                finishMissionScorePoints = 1;
        }
    }   
    public virtual float GetTotalReceivedDamage_hull() {
        return this.totalReceivedDamage_hull;
    }
    public virtual float GetTotalReceivedDamage_sail() {
        return this.totalReceivedDamage_sail;
    }
    public virtual float GetTotalReceivedDamage_crew() {
        return this.totalReceivedDamage_crew;
    }
    public virtual float GetTotalDealtDamage_hull() {
        return this.totalDealtDamage_hull;
    }
    public virtual float GetTotalDealtDamage_sail() {
        return this.totalDealtDamage_sail;
    }
    public virtual float GetTotalDealtDamage_crew() {
        return this.totalDealtDamage_crew;
    }
    public virtual int GetFinishMissionDamageRewardGold() {
        return this.finishMissionDamageRewardGold;
    }
    public virtual int GetFinishMissionVictoryRewardGold() {
        return this.finishMissionVictoryRewardGold;
    }
    public virtual int GetFinishMissionTotalRewardGold() {
        return this.finishMissionTotalRewardGold;
    }
    public virtual int GetFinishMissionScorePoints() {
        return this.finishMissionScorePoints;
    }
    public virtual bool IsExitGameWithoutWarning() {
        return IsLocalPlayerVictoryOrDefeat() || GetLocalPlayer().isDetectedCheating;
    }
    /// <summary>
    /// Leaving costs nothing once the match ended, if the player is flagged as cheating, if someone
    /// left before the start, if no honest opponent remains, if any opponent is flagged, or if the
    /// player is only watching after losing their ships outside PvE.
    /// </summary>
    public virtual bool IsExitGameWithoutPenalty() {
        return (IsExitGameWithoutWarning() || 
                playerDisconnectedBeforeGameStarted || 
                CountNonCheatingOtherPlayersCount() == 0 || 
                CountCheatingOtherPlayersCount() > 0 ||                 
                (gameConfig.gameType != eMultiGameType.eMultiGameTypePvE && IsLocalPlayerObserver()));
    }
    public virtual int CountNonCheatingOtherPlayersCount() {
        int cnt = 0;
        for (int q = 0; q < this.GetPlayers().Count; q++)
            if (this.GetPlayers()[q] != this.GetLocalPlayer() && !this.GetPlayers()[q].isDetectedCheating)
                cnt++;
        return cnt;
    }
    public virtual int CountCheatingOtherPlayersCount() {
        int cnt = 0;
        for (int q = 0; q < this.GetPlayers().Count; q++)
            if (this.GetPlayers()[q] != this.GetLocalPlayer() && this.GetPlayers()[q].isDetectedCheating)
                cnt++;
        return cnt;
    }    

    /// <summary>
    /// Scores are submitted only for online, non-PvE matches with a chosen ship and a known master
    /// server session.
    /// </summary>
    public virtual bool HaveScorePointsToSend() {
        return gameConfig.localPlayerShip != null && !gameConfig.onlyLANSession && gameConfig.gameType != eMultiGameType.eMultiGameTypePvE && masterServerSessionID != 0;
    }
    public virtual void SendScoreToServer() {        
        if (!HaveScorePointsToSend())
            return;
        // Leaving a running match without a result or a waiver turns a 0 score into -1 before the
        // submission.
        if (finishMissionScorePoints == 0 && !IsLocalPlayerVictoryOrDefeat() && !IsExitGameWithoutPenalty())
            finishMissionScorePoints = -1;
        MultiplayerWWW.SendPlayerScore(finishMissionScorePoints, ShipData.tier[(int)gameConfig.localPlayerShip.type], this.masterServerSessionID, this.masterServerSessionKey, null, null);        
    }
    public virtual void OnThrowBarrel(Ship ship, Vector3 pos, Quaternion rot, int barrelMultiplayerID, bool prefabExtra, bool oil) {
        // Events for a ship carry its party and multiplayer ID. Receivers look the ship up by that
        // pair and silently ignore events for ships they cannot find. The same pattern holds for
        // destroy, rum and mortar events.
        sendStream.ClearWrite((int)ship.party, ship.multiplayerID, pos, rot, barrelMultiplayerID, prefabExtra, oil);
        if (session != null)
            session.SendR(HomeNet.SendTarget.Everybody, MultiplayerPacketType.ThrowBarrel, sendStream);        
    }
    public virtual void Receive_SetThrowBarrel(short fromPlayerID, HomeNet.NetByteStream stream) {
        int party = stream.Read<int>();
        int multiplayerID = stream.Read<int>();
        Vector3 pos = stream.Read<Vector3>();
        Quaternion rot = stream.Read<Quaternion>();
        int barrelMultiplayerID = stream.Read<int>();
        bool prefabExtra = stream.Read<bool>();
        bool oil = stream.Read<bool>();
        SetThrowBarrel(party, multiplayerID, pos, rot, barrelMultiplayerID, prefabExtra, oil);
    }
    public virtual void SetThrowBarrel(int party, int multiplayerID, Vector3 pos, Quaternion rot, int barrelMultiplayerID, bool prefabExtra, bool oil) {
        Ship ship = ShipsManager.FindMultiplayerShip((eParty)party, multiplayerID);
        if (!ship)
            return;
        ship.OnRemoteThrowBarrel(pos, rot, barrelMultiplayerID, prefabExtra, oil);
    }
    public virtual void OnDestroyedShip(Ship ship) {
        sendStream.ClearWrite((int)ship.party, ship.multiplayerID);
        if (session != null)
            session.SendR(HomeNet.SendTarget.Everybody, MultiplayerPacketType.DestroyShip, sendStream);
    }
    public virtual void Receive_SetDestroyedShip(short fromPlayerID, HomeNet.NetByteStream stream) {
        int party = stream.Read<int>();
        int multiplayerID = stream.Read<int>();
        SetDestroyedShip(party, multiplayerID);
    }
    public virtual void SetDestroyedShip(int party, int multiplayerID) {
        Ship ship = ShipsManager.FindMultiplayerShip((eParty)party, multiplayerID);
        if (!ship)
            return;
        ship.OnRemoteDestroy();                
    }

    public virtual void OnExplodedBarrelTrap(BarrelTrap barrel, bool bumWater) {
        sendStream.ClearWrite(barrel.GetMultiplayerID(), bumWater);
        if (session != null) {
            session.SendR(HomeNet.SendTarget.Everybody, MultiplayerPacketType.DestroyBarrelTrap, sendStream);
        }
    }
    public virtual void Receive_SetDestroyedBarrelTrap(short fromPlayerID, HomeNet.NetByteStream stream) {
        int barrelMultiplayerID = stream.Read<int>();
        bool bumWater = stream.Read<bool>();
        SetDestroyedBarrelTrap(barrelMultiplayerID, bumWater);
    }
    public virtual void SetDestroyedBarrelTrap(int barrelMultiplayerID, bool bumWater) {
        BarrelTrap barrelTrap = ShipsManager.FindMultiplayerBarrel(barrelMultiplayerID);
        if (!barrelTrap)
            return;
        barrelTrap.OnRemoteExploded(bumWater);
    }
    
    public virtual void OnUsesRum(Ship ship) {
        sendStream.ClearWrite((int)ship.party, ship.multiplayerID);
        if (session != null)
            session.SendR(HomeNet.SendTarget.Everybody, MultiplayerPacketType.Rum, sendStream);
    }
    public virtual void Receive_SetUsesRum(short fromPlayerID, HomeNet.NetByteStream stream) {
        int party = stream.Read<int>();
        int multiplayerID = stream.Read<int>();
        SetUsesRum(party, multiplayerID);
    }
    public virtual void SetUsesRum(int party, int multiplayerID) {
        Ship ship = ShipsManager.FindMultiplayerShip((eParty)party, multiplayerID);
        if (!ship)
            return;
        ship.OnRemoteUsesRum();
    }

    public virtual void OnMoveMortar(Ship ship, float angle) {
        sendStream.ClearWrite((int)ship.party, ship.multiplayerID, angle);
        if (session != null)
            session.SendR(HomeNet.SendTarget.Everybody, MultiplayerPacketType.MoveMortar, sendStream);
    }
    public virtual void Receive_MoveMortar(short fromPlayerID, HomeNet.NetByteStream stream) {
        int party = stream.Read<int>();
        int multiplayerID = stream.Read<int>();
        float angle = stream.Read<float>();        
        SetMoveMortar(party, multiplayerID, angle);
    }
    public virtual void SetMoveMortar(int party, int multiplayerID, float angle) {
        Ship ship = ShipsManager.FindMultiplayerShip((eParty)party, multiplayerID);
        if (!ship)
            return;
        ship.OnRemoteMoveMortar(angle);
    }
    /// <summary>
    /// Finds or creates the accumulator for a damaging party, so the first hit from a party adds
    /// its entry.
    /// </summary>
    protected virtual ReceivedMultiDamage GetReceivedDamageByParty(eParty byParty) {
        for (int q = 0; q < receivedDamage.Count; q++)
            if (receivedDamage[q].byParty == byParty)
                return receivedDamage[q];
        ReceivedMultiDamage dmg = new ReceivedMultiDamage();
        dmg.byParty = byParty;
        receivedDamage.Add(dmg); 
        return dmg;
    }
    /// <summary>
    /// Negative damage is ignored. Damage from an enemy is queued for the party that dealt it.
    /// Every hit on the local party adds to the received total, whoever dealt it. The same rules
    /// hold for the sail and crew variants.
    /// </summary>
    public virtual void AddReceivedHullDamage(eParty hitParty, float damage, eParty byParty) {
        if (damage < 0)
            return;
        
        if (ArePartiesEnemies(hitParty, byParty)) {
            GetReceivedDamageByParty(byParty).hull += damage;
            newReceivedDamage = true;
        }
        if (hitParty == GetLocalPlayer().party) {
            totalReceivedDamage_hull += damage;
        }
    }
    public virtual void AddReceivedSailDamage(eParty hitParty, float damage, eParty byParty) {
        if (damage < 0)
            return;
        
        if (ArePartiesEnemies(hitParty, byParty)) {
            GetReceivedDamageByParty(byParty).sail += damage;
            newReceivedDamage = true;
        }
        if (hitParty == GetLocalPlayer().party) {
            totalReceivedDamage_sail += damage;
        }
    }
    public virtual void AddReceivedCrewDamage(eParty hitParty, float damage, eParty byParty) {
        if (damage < 0)
            return;
        
        if (ArePartiesEnemies(hitParty, byParty)) {
            GetReceivedDamageByParty(byParty).crew += damage;
            newReceivedDamage = true;
        }
        if (hitParty == GetLocalPlayer().party) {
            totalReceivedDamage_crew += damage;
        }
    }
    public virtual void AddThrowBarrel(bool extraPrefab) {
        if (extraPrefab)
            throwBarrelsExtraCount++;
        else
            throwBarrelsCount++;
    }
    public virtual void AddThrowOil() {
        throwOilsCount++;
    }
    /// <summary>
    /// Runs only when new damage is queued. It sends at once when something else just went out or
    /// when sendNow is set, and otherwise at most every sendReceivedDamageRatio seconds. Each
    /// packet starts with a bit mask, followed only by the flagged values. Example: hull 30 and
    /// crew 5 give mask 1|4 = 5, then 30, then 5.
    /// </summary>
    public virtual void StepSendReceivedDamage(bool sendSomethingNow, bool sendNow) {
        if (newReceivedDamage)
            if (sendSomethingNow || sendNow || Time.time - lastSendDamageTime > MultiplayerConfig.sendReceivedDamageRatio) {
                lastSendDamageTime = Time.time;
                newReceivedDamage = false;
                for (int q = 0; q < receivedDamage.Count; q++) {
                    byte dmgType = 0;
                    if (receivedDamage[q].hull > 0)
                        dmgType |= 1;
                    if (receivedDamage[q].sail > 0)
                        dmgType |= 2;
                    if (receivedDamage[q].crew > 0)
                        dmgType |= 4;
                    if (dmgType == 0)
                        continue;
                    // Each packet goes only to the network number of the player whose party dealt
                    // the damage. Damage from parties with no player, such as AI, is discarded
                    // when the entry is zeroed below.
                    MultiplayerPlayer player = FindPlayerByParty(receivedDamage[q].byParty);
                    if (player != null) {
                        sendStream.ClearWrite(dmgType);
                        if ((dmgType & 1) != 0)
                            sendStream.Write(receivedDamage[q].hull);
                        if ((dmgType & 2) != 0)
                            sendStream.Write(receivedDamage[q].sail);
                        if ((dmgType & 4) != 0)
                            sendStream.Write(receivedDamage[q].crew);
                        short playerNetworkNum = (short)player.networkNum;
                        if (this.session != null)
                            this.session.SendR(playerNetworkNum, MultiplayerPacketType.DealtDamage, sendStream);
                    }
                    receivedDamage[q].hull = 0;
                    receivedDamage[q].sail = 0;
                    receivedDamage[q].crew = 0;
                }
            }
    }
    /// <summary>
    /// Reads the optional values in the same bit order they were written and adds them to the dealt
    /// totals used by CalculateFinishMissionReward.
    /// </summary>
    public virtual void Receive_SetDealtDamage(short fromPlayerID, HomeNet.NetByteStream stream) {
        byte dmgType = stream.Read<byte>();
        float hull = 0;
        float sail = 0;
        float crew = 0;
        if ((dmgType & 1) != 0)
            hull = stream.Read<float>();
        if ((dmgType & 2) != 0)
            sail = stream.Read<float>();
        if ((dmgType & 4) != 0)
            crew = stream.Read<float>();
        totalDealtDamage_hull += hull;
        totalDealtDamage_sail += sail;
        totalDealtDamage_crew += crew;
    }

    public virtual void SendChat(string chat) {
        // The sender's name is put into the text, so receivers show it without any roster lookup.
        chat = GetLocalPlayer().name + ": " + chat;
        this.sendStream.ClearWrite(chat);
        if (this.session != null)
            this.session.SendR(HomeNet.SendTarget.Everybody, MultiplayerPacketType.Chat, this.sendStream);
    }
    public virtual void Receive_Chat(short fromPlayerID, HomeNet.NetByteStream stream) {
        string chat = stream.Read<string>();
        chatLines.Add(chat);
        Mission_UI.OnReceivedMultiplayerChat(chat);
    }
    public virtual System.Collections.Generic.List<string> GetChatLines() {
        return chatLines;
    }
    /// <summary>
    /// Sends the stat check for every ship of the local party, and only when multiplayer cheat
    /// checking is on.
    /// </summary>
    public virtual void SendCheatingCheckValues() {
        if (!AntiCheat.IsCheckMultiplayerCheating())
            return;
        Ship[] ships = PlayerMulti.GetPartyShips(Player.party);
        if (ships != null) {
            foreach (Ship ship in ships) {
                SendCheatingCheckValues(ship);
            }
        }
        DevConsole.Log("SendCheatingCheckValues ships.Count=" + (ships != null ? ships.Length : 0));
    }
    /// <summary>
    /// Folds a speed vector into one comparable int. Example: (1.2, 0, 3.4) gives 12 + 0 + 34 = 46.
    /// </summary>
    public virtual int GetCheckSpeedValue(Vector3 v) {
        return Mathf.RoundToInt(v.x*10 + v.y*10 + v.z*10);
    }
    /// <summary>
    /// Sums each ammo prefab's damage × 10, rounded per prefab. Peers with identical prefab data
    /// get the same number.
    /// </summary>
    public virtual int GetCheckAmmoBallsDamage() {
        int ballsDamage = 0;
        for (int q = 0; q < CannonBattery.GetAmmoPrefabs().Length; q++) {
            ballsDamage += Mathf.RoundToInt(((CannonBall)CannonBattery.GetAmmoPrefabs()[q].GetComponent(typeof(CannonBall))).damage*10);
        }
        return ballsDamage;
    }
    public virtual void SendCheatingCheckValues(Ship ship) {
        System.Collections.Generic.List<int> values = new System.Collections.Generic.List<int>();
        // Values go in a fixed order: hull, crew, sail, speed, ball damage. CheckCheatingValues
        // reads them by that position.
        values.Add(ShipData.GetHull(ship.manifest));
        values.Add(ShipData.GetCrew(ship.manifest));
        values.Add(ShipData.GetSail(ship.manifest));
        values.Add(GetCheckSpeedValue(ShipData.GetSpeed(ship.manifest.typeID)));
        values.Add(GetCheckAmmoBallsDamage());
        int[] valuesArr = values.ToArray();
        this.sendStream.ClearWrite(this.LocalPlayerNum(), ship.multiplayerID, valuesArr);
        if (this.session != null)
            this.session.SendR(HomeNet.SendTarget.Everybody, MultiplayerPacketType.CheckCheatingValues, this.sendStream);
    }
    public virtual void Receive_CheckCheatingValues(short fromPlayerID, HomeNet.NetByteStream stream) {
        int fromPlayer = stream.Read<int>();
        int shipID = stream.Read<int>();
        int[] valuesArr = stream.Read<int[]>();
        CheckCheatingValues(fromPlayer, shipID, valuesArr);
    }    
    /// <summary>
    /// Recomputes the five values from this peer's own copy of the remote ship's manifest and
    /// compares. If any local value is higher, the local player is reported to Sender. Otherwise,
    /// if any received value is higher, the sending player is reported. The first case wins when
    /// both apply. Equal values, fewer than five values, or an unknown ship only log.
    /// </summary>
    public virtual void CheckCheatingValues(int playerNum, int shipID, int[] values) {
        // Client checks if other player has higher hull value, more crew, more sail, faster speed, more ammo damage than can be in Manifest
        
        if (!AntiCheat.IsCheckMultiplayerCheating())
            return;
        MultiplayerPlayer player = FindPlayer(playerNum);
        if (player == null) {
            DevConsole.Log("CheckCheatingValues pNum=" + playerNum + " - no player");
        } else {
            Ship ship = ShipsManager.FindMultiplayerShip(player.party, shipID);
            if (!ship) {
                DevConsole.Log("CheckCheatingValues pNum=" + playerNum + " - no ship");
                return;
            }
            if (values.Length < 5) {
                DevConsole.Log("CheckCheatingValues pNum=" + playerNum + " - no values");
                return;
            }
            int hull = ShipData.GetHull(ship.manifest);
            int crew = ShipData.GetCrew(ship.manifest);
            int sail = ShipData.GetSail(ship.manifest);
            int speed = GetCheckSpeedValue(ShipData.GetSpeed(ship.manifest.typeID));
            int ballsDamage = GetCheckAmmoBallsDamage();
            string cheat = string.Empty;
            if (hull > values[0] || crew > values[1] || sail > values[2] || speed > values[3] || ballsDamage > values[4]) {
                // local player has higher values than host player thinks
                if (hull > values[0])
                    cheat += " hull: " + hull + " > " + values[0];
                if (crew > values[1])
                    cheat += "crew: " + crew + " > " + values[1];
                if (sail > values[2])
                    cheat += "sail: " + sail + " > " + values[2];
                if (speed > values[3])
                    cheat += "speed: " + speed + " > " + values[3];
                if (ballsDamage > values[4])
                    cheat += "ballsDamage: " + ballsDamage + " > " + values[4];
                this.sendStream.ClearWrite(this.LocalPlayerNum(), cheat);
                if (this.session != null)
                    this.session.SendR(HomeNet.SendTarget.Sender, MultiplayerPacketType.DetectedCheatingPlayer, this.sendStream);
                DevConsole.Log("Local player detected cheating:" + cheat);
            } else if (values[0] > hull || values[1] > crew || values[2] > sail || values[3] > speed || values[4] > ballsDamage) {
                if (values[0] > hull)
                    cheat += " hull: " + values[0] + " > " + hull;
                if (values[1] > crew)
                    cheat += "crew: " + values[1] + " > " + crew;
                if (values[2] > sail)
                    cheat += "sail: " + values[2] + " > " + sail;
                if (values[3] > speed)
                    cheat += "speed: " + values[3] + " > " + speed;
                if (values[4] > ballsDamage)
                    cheat += "ballsDamage: " + values[4] + " > " + ballsDamage;                            
                this.sendStream.ClearWrite(playerNum, cheat);
                if (this.session != null)
                    this.session.SendR(HomeNet.SendTarget.ClientOnly, MultiplayerPacketType.DetectedCheatingPlayer, this.sendStream);
                DevConsole.Log("Other player " + player.name + " detected cheating:" + cheat);
            } else {
                DevConsole.Log("CheckCheating OK");
            }
        }
    }
    /// <summary>
    /// Only the first report about a player counts. Later reports are ignored, so the message box
    /// shows once. Being flagged locally forces a score of -1.
    /// </summary>
    public virtual void Receive_DetectedCheatingPlayer(short fromPlayerID, HomeNet.NetByteStream stream) {
        int playerNum = stream.Read<int>();
        string cheat = stream.Read<string>();
        MultiplayerPlayer player = FindPlayer(playerNum);
        if (player == null)
            return;
        if (!player.isDetectedCheating) {
            DevConsole.Log("Received player " + player.name + " detected cheating: "+cheat);
            player.isDetectedCheating = true;
            string msg = null;
            if (player == GetLocalPlayer()) {
                finishMissionScorePoints = -1;
                msg = Trl.Get("tMultiLocalPlayerIsCheating");
            } else {
                msg = Trl.GetFormat("tMultiOtherPlayerIsCheating", player.name);
            }
            Mission_UI.MessageBoxNoTranslate(msg, false, null, true, true);
        }        
    }
    public virtual void OnUsedRepairKit(Ship ship) {
        // The three repair senders differ only in the repair type. The receiver counts the uses
        // per ship.
        int repairType = MultiRepairType.kit;
        this.sendStream.ClearWrite(this.LocalPlayerNum(), ship.multiplayerID, repairType);
        if (this.session != null)
            this.session.SendR(HomeNet.SendTarget.Everybody, MultiplayerPacketType.UsedRepair, this.sendStream);
    }
    public virtual void OnUsedRepairWoodCraft(Ship ship) {
        int repairType = MultiRepairType.woodCraft;
        this.sendStream.ClearWrite(this.LocalPlayerNum(), ship.multiplayerID, repairType);
        if (this.session != null)
            this.session.SendR(HomeNet.SendTarget.Everybody, MultiplayerPacketType.UsedRepair, this.sendStream);
    }
    public virtual void OnUsedRepairSailCraft(Ship ship) {
        int repairType = MultiRepairType.sailCraft;
        this.sendStream.ClearWrite(this.LocalPlayerNum(), ship.multiplayerID, repairType);
        if (this.session != null)
            this.session.SendR(HomeNet.SendTarget.Everybody, MultiplayerPacketType.UsedRepair, this.sendStream);
    }
    /// <summary>
    /// Counts each remote ship's repairs by type. Every use beyond the configured maximum sends a
    /// new report. Example: with a maximum of 3, the fourth and each later kit is reported.
    /// </summary>
    public virtual void Receive_UsedRepair(short fromPlayerID, HomeNet.NetByteStream stream) {        
        if (!AntiCheat.IsCheckMultiplayerCheating())
            return;
        int playerNum = stream.Read<int>();
        int shipID = stream.Read<int>();
        int repairType = stream.Read<int>();
        MultiplayerPlayer player = FindPlayer(playerNum);
        if (player == null)
            return;
        Ship ship = ShipsManager.FindMultiplayerShip(player.party, shipID);
        if (!ship)
            return;
        bool repairCheating = false;
        switch (repairType) {
        case MultiRepairType.kit:
            ship.usedRepairKits++;
            if (ship.usedRepairKits > MultiplayerConfig.maxUsedRepairKits)
                repairCheating = true;
            break;
        case MultiRepairType.woodCraft:
            ship.usedWoodCraft++;
            if (ship.usedWoodCraft > MultiplayerConfig.maxUsedRepairWoodCraft)
                repairCheating = true;
            break;
        case MultiRepairType.sailCraft:
            ship.usedSailCraft++;
            if (ship.usedSailCraft > MultiplayerConfig.maxUsedRepairSailCraft)
                repairCheating = true;
            break;
        }
        if (repairCheating) {
            this.sendStream.ClearWrite(playerNum, "Repair");
            if (this.session != null)
                this.session.SendR(HomeNet.SendTarget.ClientOnly, MultiplayerPacketType.DetectedCheatingPlayer, this.sendStream);
            DevConsole.Log("Other player "+player.name+" detected repair cheating");
        }
    }
    public virtual void OnSpeedHackDetected() {
        if (!AntiCheat.IsCheckMultiplayerCheating())
            return;
        this.sendStream.ClearWrite(this.LocalPlayerNum(), "Speed hack");
        if (this.session != null)
            this.session.SendR(HomeNet.SendTarget.ClientOnly, MultiplayerPacketType.DetectedCheatingPlayer, this.sendStream);
        DevConsole.Log("Local player speed hack detected");
    }
    public virtual void OnObscuredHackDetected() {
        if (!AntiCheat.IsCheckMultiplayerCheating())
            return;
        this.sendStream.ClearWrite(this.LocalPlayerNum(), "obscured hack");
        if (this.session != null)
            this.session.SendR(HomeNet.SendTarget.ClientOnly, MultiplayerPacketType.DetectedCheatingPlayer, this.sendStream);
        DevConsole.Log("Local player obscured hack detected");
    }

    /// <summary>
    /// A rematch needs the full roster: the player count must still equal the configured count.
    /// </summary>
    public virtual bool IsRevengePossible() {
        return GetPlayers().Count == GetGameConfig().playersCount;
    }
    public virtual bool IsRevengeRequestedByAnyPlayer() {
        for (int q = 0; q < GetPlayers().Count; q++)
            if (GetPlayers()[q].requestingRevenge)
                return true;
        return false;
    }
    public virtual bool IsRevengeRequestedByLocalPlayer() {
        return GetLocalPlayer() != null && GetLocalPlayer().requestingRevenge;
    }
    /// <summary>
    /// Only asks. The requesting flag is set when Receive_RequestingRevenge handles the packet, so
    /// repeated clicks before then send again.
    /// </summary>
    public virtual void RequestLocalPlayerRevenge() {
        if (GetLocalPlayer() != null && !GetLocalPlayer().requestingRevenge) {
            sendStream.ClearWrite(LocalPlayerNum());
            if (this.session != null)
                this.session.SendR(HomeNet.SendTarget.ClientOnly, MultiplayerPacketType.RequestingRevenge, this.sendStream);
        }
    }
    public virtual void Receive_RequestingRevenge(short fromPlayerID, HomeNet.NetByteStream stream) {
        int playerNum = stream.Read<int>();
        MultiplayerPlayer player = FindPlayer(playerNum);
        if (player == null)
            return;
        player.requestingRevenge = true;
    }
    /// <summary>
    /// Server-only, in two phases. When every player requests, it sets restartingRevenge and sends
    /// a PrepareStartRevenge with no payload. When every player then reports ready, it starts the
    /// rematch once, since StartGame sets loadingLevel. If anyone leaves, IsRevengePossible fails
    /// and nothing proceeds.
    /// </summary>
    public virtual void StepStartRevenge() {
        if (!IsServer())
            return;
        if (!restartingRevenge && IsRevengePossible()) {
            for (int q = 0; q < GetPlayers().Count; q++)
                if (!GetPlayers()[q].requestingRevenge)
                    return;
            restartingRevenge = true;
            if (this.session != null)
                this.session.SendR(HomeNet.SendTarget.ClientOnly, MultiplayerPacketType.PrepareStartRevenge);
        } else if (restartingRevenge && IsRevengePossible()) {
            for (int q = 0; q < GetPlayers().Count; q++)
                if (!GetPlayers()[q].readyStartRevenge)
                    return;            
            if (!loadingLevel)
                StartGame(true);            
        }
    }
    public virtual bool IsRestartingRevenge() {
        return restartingRevenge;
    }
    public virtual void Receive_PrepareStartRevenge(short fromPlayerID, HomeNet.NetByteStream stream) {
        // Leaves the finished mission without rewards, victory or defeat, and flags the restart so
        // OnDestroy does not end the mission a second time.
        Player.BackFromMulti(IsLocalPlayerVictory() ? eBackFromMulti.VictoryWithoutAnyReward : eBackFromMulti.Defeat);
        Player.EndMultiMission();
        PlayerMulti.EndMultiMission();
        restartingRevenge = true;
    }
    /// <summary>
    /// Refreshes the chosen ship's save from its current manifest, so changes made between rounds
    /// carry over, and picks a new seed of 0..32766. The receiver stores the seed as initHoldRand,
    /// and ResetAllOnRestart copies it into holdRand for the rematch.
    /// </summary>
    public virtual void SetReadyLocalPlayerRevenge() {
        if (GetLocalPlayer() != null && !GetLocalPlayer().readyStartRevenge) {
            Manifest manifest = GetSelectedShipManifestForShop();
            if (manifest != null)
                gameConfig.localPlayerShip.save = manifest.GetSaveString();
            uint holdRand = (uint)UnityEngine.Random.Range(0, 32767);
            sendStream.ClearWrite(LocalPlayerNum(), gameConfig.localPlayerShip.save, holdRand);
            if (this.session != null)
                this.session.SendR(HomeNet.SendTarget.ClientOnly, MultiplayerPacketType.ReadyStartRevenge, sendStream);
        }
    }
    public virtual void Receive_ReadyStartRevenge(short fromPlayerID, HomeNet.NetByteStream stream) {
        int playerNum = stream.Read<int>();
        string save = stream.Read<string>();
        uint holdRand = stream.Read<uint>();
        MultiplayerPlayer player = FindPlayer(playerNum);
        if (player == null)
            return;
        player.initHoldRand = holdRand;
        player.readyStartRevenge = true;
        // The save string is applied only to the first selected ship.
        if (player.selectedShips.Count > 0)
            player.selectedShips[0].save = save;
    }
    public virtual bool IsReadyStartRevengeByAnyPlayer() {
        for (int q = 0; q < GetPlayers().Count; q++)
            if (GetPlayers()[q].readyStartRevenge)
                return true;
        return false;
    }
    public virtual bool IsReadyStartRevengeByLocalPlayer() {
        return GetLocalPlayer() != null && GetLocalPlayer().readyStartRevenge;
    }
    public virtual Manifest GetSelectedShipManifestForShop() {
        // A uid of 0 means there is no owned ship to look up, so the result is null.
        return gameConfig.localPlayerShip.uid != 0 ? Player.FindManifestByUID(gameConfig.localPlayerShip.uid) : null;
    }
}

/*
 * Runs a signed-in player against a local web server and network peers to check the multiplayer
 * name, scores, leaderboards, bans and chat. Post sends forms as another account's client would,
 * setting up names and scores before the game signs in. ToLobby then starts a signed-in game and
 * walks from port 101 into the lobby. The local Do steps frames until no request object is left,
 * so the next line doesn't overtake a pending reply. StartMatch builds a running two-player match
 * for the chat and ban tests.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using HomeNet;
using UnityEngine;
using Xunit;

// Jobs 40 and 41: the player's name, own score, leaderboards and bans; chat in the global room and in a match.
public class MultiplayerIdentityTests
{
	// A form posted to the web server as an account's game client posts it; the reply.
	static string Post(string mail, string action, params string[] fields)
	{
		// The mail goes AES-encrypted through CloudSave_Utils, as the game's client sends it;
		// further fields come as name, value pairs.
		var form = new Dictionary<string, string> { { "Action", action }, { "Mail", CloudSave_Utils.AES_encrypt(mail) } };
		for (int i = 0; i < fields.Length; i += 2)
			form[fields[i]] = fields[i + 1];
		// Blocks until the reply arrives, so the server has stored the change before the test goes
		// on.
		return new HttpClient().PostAsync(CloudSave_Config.URLtoServer, new FormUrlEncodedContent(form)).Result.Content.ReadAsStringAsync().Result;
	}

	// Signs in from the main menu as a user does.
	static void SignIn(string mail)
	{
		GameRun.Do("click Button_SignIn", "type email " + mail, "type password secret", "click Button_SignInOk");
	}

	// A new game, signed in, sailed to port 101, then into the lobby from the map.
	static void ToLobby(string mail)
	{
		GameRun.NewUser();
		SignIn(mail);
		GameRun.Do("click Button_Play", "wait 60", "click Button_Map", "click Location_101", "click Button_SetSailPivot", "wait 90");
		Do("click Button_Map", "click Button_MultiplayerDescription", "click Button_EnterMultiplayer", "wait 60");
	}

	// Host lines; after each, frames run until the web requests in flight have their replies (they come in real time).
	static void Do(params string[] lines)
	{
		foreach (string line in lines)
		{
			GameRun.Do(line);
			// A request lives as an object named MultiplayerWWW_ followed by its action. The loop
			// runs at most 1000 rounds of 5 ms, about 5 s per line, then moves on regardless.
			for (int i = 0; i < 1000 && Engine.AllGameObjects.Any(g => g.name.StartsWith("MultiplayerWWW_")); i++)
			{
				System.Threading.Thread.Sleep(5);
				Engine.Frame();
			}
		}
	}

	// Anne creates a game in the lobby, Bob (MultiplayerTests' second player) joins, both are ready, she starts it.
	static RemotePlayer StartMatch()
	{
		GameRun.NewServer();
		Post("anne@sea", "Multi_ChangePlayerName", "PlayerName", "Anne_Bonny");
		ToLobby("anne@sea");
		GameRun.Do("click startScreen OnCreateSession", "click startGameScreen OnStartGame");
		// The remote player's id is 22, which the ban test later finds in the banned list.
		RemotePlayer bob = RemotePlayer.Make("Bob", 22, 101);
		bob.JoinListed();
		GameRun.Do("wait", "click Checkbox_Ready");
		bob.Ready();
		GameRun.Do("wait", "click Button_Start", "wait 60");
		return bob;
	}

	static TextMesh Text(string path)
	{
		return (TextMesh)Program.Find(path).GetComponent(typeof(TextMesh));
	}

	static bool Shown(string path)
	{
		return Program.Find(path);
	}

	[Fact]
	public void NameOwnScoreAndLeaderboardsFromTheLobby()
	{
		GameRun.NewServer();
		Post("bart@sea", "Multi_ChangePlayerName", "PlayerName", "Bart");
		Post("bart@sea", "Multi_AddPlayerScore", "AddPoints", "120", "Type", "2");
		ToLobby("anne1@sea");
		// This account has no player name yet, so the lobby asks for one first.
		Assert.Equal(Trl.Get("tNetInfoDefinePlayerName"), Text("infoScreen/infoText").text);

		Do("click infoScreen OnBack", "type playerNameInput Anne_Bonny", "click settingsScreen OnChangePlayerName");
		Assert.Equal("Anne_Bonny", CloudSave_UserSession.logged_player_name);
		Assert.True(Shown("MultiplayerSession/startScreen"));

		// A match's end sends the score as this.
		MultiplayerWWW.SendPlayerScore(50, 1, 0, 0, null, null);
		Do("wait", "click startScreen OnShowPlayerScore");
		// Rows 0 and 1 both read 50 points in one game, ranked #2 and #1; row 2 has no points and
		// shows '-'.
		Assert.Equal(new[] { "#2", "50", "1" }, new[] { "positionsValues_0", "pointsValues_0", "gamesCntValues_0" }.Select(n => Text("playerScoreScreen/" + n).text));
		Assert.Equal(new[] { "#1", "50", "1" }, new[] { "positionsValues_1", "pointsValues_1", "gamesCntValues_1" }.Select(n => Text("playerScoreScreen/" + n).text));
		Assert.Equal("-", Text("playerScoreScreen/pointsValues_2").text);

		Do("click playerScoreScreen OnBack", "click startScreen OnShowLeaderboards");
		Assert.Equal(Trl.Get("tNetLeaderboardNameTotal"), Text("leaderboardsScreen/leaderboardTypeText").text);
		// The total board lists 120 before 50, and only the player's own row is coloured red.
		Assert.Equal(new[] { "Bart", "Anne_Bonny" }, new[] { 0, 1 }.Select(i => Text("leaderboardsScreen/playerNamesValues_" + i).text));
		Assert.Equal(new[] { "#1", "#2" }, new[] { 0, 1 }.Select(i => Text("leaderboardsScreen/positionsValues_" + i).text));
		Assert.Equal("120", Text("leaderboardsScreen/pointsValues_0").text);
		Assert.Equal(new Color(1, 0, 0, 1), Text("leaderboardsScreen/playerNamesValues_1").color);
		Assert.NotEqual(new Color(1, 0, 0, 1), Text("leaderboardsScreen/playerNamesValues_0").color);

		// Tier 2: only Bart played there; the player's own row is added unranked.
		Do("click leaderboardsScreen OnNextLeaderboard", "click leaderboardsScreen OnNextLeaderboard");
		Assert.Equal(Trl.GetFormat("tNetLeaderboardNameTierFormat", "2"), Text("leaderboardsScreen/leaderboardTypeText").text);
		// The player's own row sits second without a rank, and the third slot is left blank.
		Assert.Equal(new[] { "Bart", "Anne_Bonny", "" }, new[] { 0, 1, 2 }.Select(i => Text("leaderboardsScreen/playerNamesValues_" + i).text));
		Assert.Equal("-", Text("leaderboardsScreen/positionsValues_1").text);
		GameRun.NoErrors();
	}

	[Fact]
	public void ALeaderboardShownAgainWithinFiveMinutesIsFetchedAnewFiveMinutesAfterItsReply()
	{
		GameRun.NewServer();
		Post("bart@sea", "Multi_ChangePlayerName", "PlayerName", "Bart");
		Post("bart@sea", "Multi_AddPlayerScore", "AddPoints", "120", "Type", "2");
		Post("anne5@sea", "Multi_ChangePlayerName", "PlayerName", "Anne_Bonny");
		ToLobby("anne5@sea");
		Do("click startScreen OnShowLeaderboards");
		// The reply to this first fetch starts the five-minute window.
		Assert.Equal("120", Text("leaderboardsScreen/pointsValues_0").text);

		// Shown again 4 minutes later, then 8 minutes after the reply, when Bart has played once more.
		Do("click leaderboardsScreen OnBack", "wait 7200", "click startScreen OnShowLeaderboards", "click leaderboardsScreen OnBack");
		// The showing at four minutes came from the cache. Had it fetched again, its window would
		// run to nine minutes and the eight-minute showing would still read 120.
		Post("bart@sea", "Multi_AddPlayerScore", "AddPoints", "30", "Type", "2");
		Do("wait 7200", "click startScreen OnShowLeaderboards");
		// 120 + 30 = 150, seen only because the eight-minute showing fetched again.
		Assert.Equal("150", Text("leaderboardsScreen/pointsValues_0").text);
		GameRun.NoErrors();
	}

	[Fact]
	public void ANameIsCheckedBeforeTheServerAndRefusedWhenTaken()
	{
		GameRun.NewServer();
		Post("bart@sea", "Multi_ChangePlayerName", "PlayerName", "Bart");
		Post("anne@sea", "Multi_ChangePlayerName", "PlayerName", "Anne_Bonny");
		ToLobby("anne@sea");
		Do("click startScreen OnShowSettings");
		// The settings field starts from the name stored on the server.
		Assert.Equal("Anne_Bonny", Text("settingsScreen/playerNameInput").text);

		// Each refused name with its expected message: a character outside the allowed set, listed
		// after the message; fewer than 3 characters; more than 16 (this one has 21); words the
		// filter refuses; and a taken name that differs only in case.
		var answers = new Dictionary<string, string>
		{
			{ "Anne Bonny!", Trl.Get("tNetInvalidCharacterInPlayerNameMessage") + "  !" },
			{ "Al", Trl.GetFormat("tNetTooShortPlayerNameMessageFormat", "3") },
			{ "Anne_Bonny_of_Kinsale", Trl.GetFormat("tNetTooLongPlayerNameMessageFormat", "16") },
			{ "Anne---", Trl.Get("tNetInaapropriatePlayerNameMessage") },
			{ "Fuck-Face", Trl.Get("tNetInaapropriatePlayerNameMessage") },
			{ "bart", Trl.Get("tNetPlayerNameAlreadyUsed") },
		};
		foreach (var a in answers)
		{
			Do("type playerNameInput " + a.Key, "click settingsScreen OnChangePlayerName");
			Assert.Equal(a.Value, Text("infoScreen/infoText").text);
			// Back on the settings screen with the refused name kept for editing.
			Do("click infoScreen OnBack");
			Assert.Equal(a.Key, Text("settingsScreen/playerNameInput").text);
		}
		// None of the refused names replaced the stored one.
		Assert.Equal("Anne_Bonny", CloudSave_UserSession.logged_player_name);

		// The unchanged name goes straight back.
		Do("type playerNameInput Anne_Bonny", "click settingsScreen OnChangePlayerName");
		Assert.True(Shown("MultiplayerSession/startScreen"));
		GameRun.NoErrors();
	}

	[Fact]
	public void GlobalChatShowsTheRoomsLinesAndPlayersAndMasksBadWords()
	{
		GameRun.NewServer();
		Post("anne@sea", "Multi_ChangePlayerName", "PlayerName", "Anne_Bonny");
		ToLobby("anne@sea");
		// The first global room; the second peer joins it with id 7 and records every line it
		// hears.
		int port = NetConfig.chatRoomPorts[0];
		var heard = new List<string>();
		Networking bart = Networking.CreatePeer("Bart");
		bart.ConnectToChatRoom(port, 7, "Bart", null, (p, id, name, text) => heard.Add(name + ": " + text));

		Do("click startScreen OnOpenGlobalChat");
		// Two players are counted: this game and the peer.
		Assert.Equal(Trl.GetFormat("tNetPlayersOnChatCountFormat", "2"), Text("chatKeyboard/playersCount").text);
		bart.SendTextToChatRoom(port, "Ahoy Anne");
		Do("wait", "type chatKeyboard/input you idiot", "click chatKeyboard OnSend");
		Assert.Equal(new[] { "Bart: Ahoy Anne", "Anne_Bonny: you *****" }, new[] { 6, 7 }.Select(i => Text("chatKeyboard/chatLines_" + i).text));
		Assert.Equal("Anne_Bonny: you *****", heard.Last());
		// Sending empties the input.
		Assert.Equal("", ((MUI_InputText)Program.Find("chatKeyboard/input").GetComponent(typeof(MUI_InputText))).text);

		Do("click globalChat CloseChat");
		Assert.False(Shown("chatKeyboard"));
		Assert.True(Shown("MultiplayerSession/startScreen"));
		bart.Destroy();
		GameRun.NoErrors();
	}

	[Fact]
	public void MatchChatScrollsOnTheScreenAndTheKeyboardSendsToTheOthers()
	{
		RemotePlayer bob = StartMatch();
		var heard = new List<string>();
		// Only chat packets are kept, each read as one string from the payload.
		bob.peer.receivePacket += (session, from, channel, type, data) =>
		{
			if (type == MultiplayerPacketType.Chat)
				heard.Add(new NetByteStream(data).Read<string>());
		};

		bob.SendChat("Ahoy Anne");
		GameRun.Do("wait");
		// Four lines are on screen, with the newest at the bottom.
		Assert.Equal(new[] { "", "", "", "Bob: Ahoy Anne" }, new[] { 0, 1, 2, 3 }.Select(i => Text("Mission_UI/chatLines_" + i).text));
		// Every 2 s the oldest line scrolls away.
		GameRun.Do("wait 60");
		Assert.Equal("Bob: Ahoy Anne", Text("Mission_UI/chatLines_2").text);

		// Return opens the chat keyboard, hiding the in-game UI, and carries over the match's
		// lines.
		GameRun.Do("key Return");
		Assert.False(Shown("MUI_Camera/IngameUI"));
		Assert.Equal("Bob: Ahoy Anne", Text("chatKeyboard/chatLines_7").text);
		GameRun.Do("type chatKeyboard/input Fair winds, idiot", "click chatKeyboard OnSend", "wait");
		// The peer gets the line with the sender's name prefixed and the word masked.
		Assert.Equal(new[] { "Anne_Bonny: Fair winds, *****" }, heard);

		GameRun.Do("click chatKeyboard CancelKeyboard");
		Assert.False(Shown("chatKeyboard"));
		Assert.True(Shown("MUI_Camera/IngameUI"));
		GameRun.NoErrors();
	}

	[Fact]
	public void ABannedPlayerIsMarkedKeptInTheSaveAndTheBansCanBeReset()
	{
		RemotePlayer bob = StartMatch();
		GameRun.Do("click Button_Window_Multiplayer_Players");
		Assert.Equal("Bob", Text("Window_Multiplayer_Players/Name_0").text);
		// Only the one other player is listed.
		Assert.False(Shown("Window_Multiplayer_Players/Name_1"));

		GameRun.Do("click Button_Ban_0");
		Assert.Equal("Bob " + Trl.Get("tNetBannedPlayerLabel"), Text("Window_Multiplayer_Players/Name_0").text);
		Assert.False(Shown("Button_Ban_0"));
		// Banning hides the ban button and stores the remote player's id.
		Assert.Equal(new uint[] { 22 }, Player.netBannedPlayersIDs);

		// Back in the lobby after the match: the ban was saved with the game.
		bob.HitAndSink(Player.party, 50);
		Do("wait 90", "click Button_FinishMatch2", "wait 90");
		GameRun.Restart();
		// After a restart the list is empty until Play loads the save, which brings the ban back.
		Assert.Null(Player.netBannedPlayersIDs);
		GameRun.Do("click Button_Play", "wait 60");
		Assert.Equal(new uint[] { 22 }, Player.netBannedPlayersIDs);

		GameRun.Do("click Button_Map", "click Button_MultiplayerDescription", "click Button_EnterMultiplayer", "wait 60", "click startScreen OnShowSettings");
		// The reset button is shown only while bans exist.
		Assert.True(Shown("settingsScreen/resetBannedPlayersButton"));
		GameRun.Do("click settingsScreen OnResetBannedPlayers");
		Assert.False(Shown("settingsScreen/resetBannedPlayersButton"));
		// Resetting clears the list at once, and the later restart shows the cleared list was
		// saved.
		Assert.Null(Player.netBannedPlayersIDs);
		GameRun.Restart();
		GameRun.Do("click Button_Play", "wait 60");
		Assert.Null(Player.netBannedPlayersIDs);
		GameRun.NoErrors();
	}

	[Fact]
	public void WhileARequestIsPendingPagingAndRenamingWait()
	{
		GameRun.NewServer();
		Post("anne4@sea", "Multi_ChangePlayerName", "PlayerName", "Anne_Bonny");
		ToLobby("anne4@sea");
		// A server that takes requests and never answers.
		TcpListener silent = new TcpListener(IPAddress.Loopback, 0);
		silent.Start();
		// Every later request goes to this listener, which accepts the connection and never
		// replies, so requests stay pending.
		CloudSave_Config.URLtoServer = "http://127.0.0.1:" + ((IPEndPoint)silent.LocalEndpoint).Port + "/";

		// Uses GameRun.Do, not the local Do, which would step frames waiting for a reply that
		// never comes.
		GameRun.Do("click startScreen OnShowLeaderboards", "click leaderboardsScreen OnNextLeaderboard");
		// Paging while the fetch is pending is ignored, so the board still reads the total.
		Assert.Equal(Trl.Get("tNetLeaderboardNameTotal"), Text("leaderboardsScreen/leaderboardTypeText").text);

		GameRun.Do("click leaderboardsScreen OnBack", "click startScreen OnShowSettings", "type playerNameInput Mary_Read",
			"click settingsScreen OnChangePlayerName", "type playerNameInput Jack_Rackham", "click settingsScreen OnChangePlayerName");
		// The second rename sent no request of its own while the first was still pending.
		Assert.Single(Engine.AllGameObjects, g => g.name == "MultiplayerWWW_Multi_ChangePlayerName");
		Assert.True(Shown("MultiplayerSession/settingsScreen"));
		silent.Stop();
		GameRun.NoErrors();
	}
}

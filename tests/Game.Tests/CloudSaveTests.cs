using UnityEngine;
using Xunit;
using static GameRun;

// Job 37: signing in from the main menu and syncing the save with the account's cloud copy; the lobby
// reached by a signed-in user.
public class CloudSaveTests
{
	// Another device (or a new start of the program): its own save file, a new cloud client, nobody signed in.
	static void NewDevice()
	{
		CloudSave_UserSession.logged_account_id = 0;
		CloudSave_Controller.Instance = new CloudSave_Controller();
		GameRun.NewUser();
	}

	static void SignIn(string mail)
	{
		GameRun.Do("click Button_SignIn", "type email " + mail, "type password secret", "click Button_SignInOk");
	}

	// A new game played to port 101, which saves.
	static void SailTo101()
	{
		GameRun.Do("click Button_Play", "wait 60", "click Button_Map", "click Location_101", "click Button_SetSailPivot", "wait 150");
	}

	// A new game played to port 101, then back to the main menu: a save of a character of its own.
	static void PlayAndExit()
	{
		SailTo101();
		GameRun.Do("click Button_Exit", "wait 60");
		Assert.True(Player.HaveGameSave());
	}

	[Fact]
	public void TheSaveGoesToTheAccountsCloudAndASecondDeviceLoadsIt()
	{
		NewServer();
		NewDevice();
		SignIn("anne@sea");
		Assert.True(CloudSave_UserSession.IsLoggedIn());
		SailTo101();
		Assert.Equal(101, Player.area);
		string save = Player.LoadGameSave(), uid = Player.netName;

		NewDevice();
		Assert.False(Player.HaveGameSave());
		SignIn("anne@sea");
		Assert.Equal(save, Player.LoadGameSave());
		GameRun.Do("click Button_Play", "wait 60");
		Assert.Equal(101, Player.area);
		Assert.Equal(uid, Player.netName);
		Assert.Equal(Trl.Get("tPortOf") + " Maracaibo", Text("IngameUI/PortName/text"));
		GameRun.NoErrors();
	}

	[Fact]
	public void TwoDifferentCharactersAskInTheMainMenuAndTheChoiceIsKept()
	{
		NewServer();
		NewDevice();
		SignIn("anne@sea");
		SailTo101();
		int cloudGold = Player.gold;

		// A second device plays a game of its own, then signs in: the box shows both saves.
		NewDevice();
		PlayAndExit();
		string local = Player.LoadGameSave(), uid2 = Player.netName;
		SignIn("anne@sea");
		Assert.True(Program.Find("CloudConflictMessage"));
		Assert.Equal(Trl.Get("tGold"), Text("CloudConflictMessage/labels").Split('\n')[2]);
		Assert.Equal(cloudGold.ToString(), Text("CloudConflictMessage/cloudSave").Split('\n')[2]);
		GameRun.Do("click Button_KeepLocalSave");
		Assert.False(Program.Find("CloudConflictMessage"));
		Assert.Equal(local, Player.LoadGameSave());

		// A third device's own game meets the second's in the cloud; it takes the cloud's. (The save ID
		// comes from the time of the first save, so this game starts later.)
		NewDevice();
		GameRun.Do("wait");
		PlayAndExit();
		Assert.NotEqual(uid2, Player.netName);
		SignIn("anne@sea");
		GameRun.Do("click Button_UseCloudSave");
		Assert.Equal(local, Player.LoadGameSave());
		GameRun.Do("click Button_Play", "wait 60");
		Assert.Equal(uid2, Player.netName);
		GameRun.NoErrors();
	}

	[Fact]
	public void ASignedInUserEntersTheLobby()
	{
		NewServer();
		NewDevice();
		SignIn("anne@sea");
		SailTo101();
		GameRun.Do("click Button_Map", "click Button_MultiplayerDescription", "click Button_EnterMultiplayer", "wait 60");
		Assert.True(Program.Find("MultiplayerSession/infoScreen"));
		Assert.Equal(Trl.Get("tNetInfoDefinePlayerName"), Text("infoScreen/infoText"));
		GameRun.NoErrors();
	}
}

/*
 * Drives the game with typed host lines on a fresh PlayerPrefs file per test, then checks the
 * player's state, the stored "SaveGame" key and the loaded level. A new game starts at area 267
 * with 10 gold and one ship. Sailing to port 101 or exiting to the main menu writes the save.
 * GameRun.Restart keeps the same prefs file, so a later Play loads that save. A save the loader
 * rejects, duplicated buildings and a two-step delete each end in a known state.
 */
using System.Linq;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using Xunit;

// Jobs 1-3: a new game, save and load, back to the main menu.
public class LifeCycleTests
{
	[Fact]
	public void FirstStartBeginsANewGameAtTheFirstCargoMission()
	{
		GameRun.NewUser();
		GameRun.Do("click Button_Play", "wait 60");
		Assert.Equal(267, Player.area);
		Assert.Equal(10, (int)Player.gold);
		Assert.Single(Player.manifest);
		Assert.Equal(101, Player.manifest[0].typeID);
		Assert.Equal(Trl.Get("tFirstSloopName"), Player.manifest[0].myName);
		Assert.Contains(Player.mis, m => m != null && m.area == 267 && m.type == eMission.cargo);
		GameRun.NoErrors();
	}

	[Fact]
	public void ArrivingInPortSavesAndASecondStartLoadsIt()
	{
		GameRun.NewUser();
		GameRun.Do("click Button_Play", "wait 60", "click Button_Map", "click Location_101", "click Button_SetSailPivot", "wait 90");
		Assert.Equal(101, Player.area);
		// Arriving at 101 alone writes the save; nothing exits the game before this check.
		Assert.True(ObscuredPrefs.HasKey("SaveGame"));
		int gold = Player.gold, day = Player.day, hour = Player.hour;
		string ship = Player.manifest[0].myName;

		// No file argument is given, so the new start reads the same PlayerPrefs file and its
		// save.
		GameRun.Restart();
		GameRun.Do("click Button_Play", "wait 60");
		Assert.Equal(101, Player.area);
		Assert.Equal(gold, (int)Player.gold);
		Assert.Equal(day, Player.day);
		Assert.Equal(hour, Player.hour);
		Assert.Equal(ship, Player.manifest.Single(m => m.IsShip()).myName);
		Assert.Equal("Port of " + Trl.Get("tLocName_101"), GameObject.Find("PortName/text").GetComponent<TextMesh>().text);
		GameRun.NoErrors();
	}

	[Fact]
	public void ASaveOfAnotherVersionStartsANewGame()
	{
		GameRun.NewUser();
		// A save string written straight to storage that the loader refuses, so Play falls back to
		// the new game's starting values.
		Player.StoreGameSave("2;500;101");
		GameRun.Restart();
		GameRun.Do("click Button_Play", "wait 60");
		Assert.Equal(267, Player.area);
		Assert.Equal(10, (int)Player.gold);
		GameRun.NoErrors();
	}

	[Fact]
	public void DuplicatedBuildingsInASaveLoadOnce()
	{
		GameRun.NewGameInPort();
		foreach (eBuilding b in new[] { eBuilding.Warehouse, eBuilding.Shipyard, eBuilding.Warehouse, eBuilding.Shipyard, eBuilding.Farm, eBuilding.Farm })
		{
			Manifest m = BData.Construct(b);
			m.area = 0;
			Player.AddManifest(m);
		}
		// Exit writes all six buildings into the save, and the next Play reads them back keeping
		// one of each type, three in all.
		GameRun.Do("click Button_Exit", "wait 60", "click Button_Play", "wait 60");
		Assert.Equal(new[] { (int)eBuilding.Warehouse, (int)eBuilding.Shipyard, (int)eBuilding.Farm },
			Player.manifest.Where(m => !m.IsShip()).Select(m => m.typeID).OrderBy(t => t));
		GameRun.NoErrors();
	}

	[Fact]
	public void ExitToTheMainMenuSavesAndPlayLoadsTheSameGame()
	{
		GameRun.NewUser();
		GameRun.Do("click Button_Play", "wait 60", "click Button_Map", "click Location_101", "click Button_SetSailPivot", "wait 90");
		Player.gold = 77;
		GameRun.Do("click Button_Exit", "wait 60");
		Assert.Equal("mainmenu", Application.loadedLevelName);
		Assert.False(Player.initialized);

		GameRun.Do("click Button_Play", "wait 60");
		Assert.Equal(101, Player.area);
		Assert.Equal(77, (int)Player.gold);
		GameRun.NoErrors();
	}

	[Fact]
	public void ExitAtSeaOnlyWarns()
	{
		GameRun.NewUser();
		GameRun.Do("click Button_Play", "wait 60", "click Button_Exit");
		Assert.Equal("sea", Application.loadedLevelName);
		Assert.True(GameObject.Find("ExitWarning").activeSelf);
		GameRun.NoErrors();
	}

	[Fact]
	public void DeletingTheSaveTakesTwoConfirmationsThenStartsOver()
	{
		GameRun.NewUser();
		GameRun.Do("click Button_Play", "wait 60", "click Button_Map", "click Location_101", "click Button_SetSailPivot", "wait 90");
		Player.UncoverTown(1002);
		// After the first Yes the save is still stored; only the second confirmation removes it.
		GameRun.Do("click Button_DeleteSave", "click ButtonYes");
		Assert.True(ObscuredPrefs.HasKey("SaveGame"));
		GameRun.Do("click ButtonYes3", "wait 60");
		Assert.False(ObscuredPrefs.HasKey("SaveGame"));
		Assert.Equal("mainmenu", Application.loadedLevelName);

		GameRun.Do("click Button_Play", "wait 60");
		Assert.Equal(267, Player.area);
		Assert.Equal(10, (int)Player.gold);
		// Towns uncovered before the delete are gone too, so the delete wipes more than the ship's
		// position.
		Assert.Equal(0, Player.TownsFound());
		GameRun.NoErrors();
	}
}

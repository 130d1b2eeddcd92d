using System.Linq;
using UnityEngine;
using Xunit;

// Jobs 4 and 10: sailing on the world map, and a fight's outcome (the pirates' own fire decides it).
public class TravelTests
{
	static void NewGameInPort()
	{
		GameRun.NewUser();
		GameRun.Do("click Button_Play", "wait 60", "click Button_Map", "click Location_101", "click Button_SetSailPivot", "wait 90");
	}

	[Fact]
	public void SailingToAPortTakesTimeFeeAndGivesExperience()
	{
		GameRun.NewUser();
		GameRun.Do("click Button_Play", "wait 60", "click Button_Map", "click Location_101");
		Assert.Contains("49 miles", GameObject.Find("LocationDescription").GetComponent<TextMesh>().text);
		GameRun.Do("click Button_SetSailPivot", "wait 90");
		Assert.Equal(101, Player.area);
		Assert.Equal(18, Player.hour);
		Assert.Equal(2, Player.GetExperience());
		GameRun.NoErrors();
	}

	[Fact]
	public void SwitchingToOwnShipsInAnotherPortTakesNoTime()
	{
		NewGameInPort();
		Manifest other = Player.AddShip(102);
		other.area = 102;
		GameRun.Do("click Button_Map", "click Location_102");
		Assert.True(GameObject.Find("Button_SwitchToTown"));
		int hour = Player.hour;
		GameRun.Do("click Button_SwitchToTown", "wait 90");
		Assert.Equal(102, Player.area);
		Assert.Equal(hour, Player.hour);
		Assert.Equal("Port of " + Trl.Get("tLocName_102"), GameObject.Find("PortName/text").GetComponent<TextMesh>().text);
		GameRun.NoErrors();
	}

	[Fact]
	public void SunkByPiratesIsADefeatAndRestartGoesBackToThePort()
	{
		NewGameInPort();
		Mission m = new Mission();
		m.Generate(260, eMission.fight);
		m.ships = 2;
		Player.AddMission(m);
		GameRun.Do("click Button_Map", "click Location_260", "click Button_SetSailPivot", "wait 90");
		Assert.Equal(260, Player.area);
		for (int i = 0; i < 600 && !GameObject.Find("DefeatWindow"); i++)
			GameRun.Do("wait 30");
		Assert.True(GameObject.Find("DefeatWindow"));
		Assert.DoesNotContain(Player.GetSpawnedShipsInThisArea(), s => s.IsAlive() && s.party == eParty.player);

		GameRun.Do("click Button_Restart", "wait 90");
		Assert.Equal(101, Player.area);
		Assert.True(ShipControl.GetShip().IsAlive());
		Assert.False(GameObject.Find("DefeatWindow"));
		GameRun.NoErrors();
	}
}

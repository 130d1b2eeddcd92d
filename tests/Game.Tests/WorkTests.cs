/*
 * Plays the port's work features end to end through GameRun.Do: cargo jobs offered in Window_Job
 * and settled by the JobEnd window on arrival, rumours bought in the MissionManager, the
 * tutorial's task counter, and a treasure map through to digging in the TreasureIsland scene.
 * SailTo is the shared route, so each arrival runs whatever the port does on entry. The island
 * tests plan walks with Route, a breadth-first search over TreasureIsland.MoveTime, and replay its
 * letters as button clicks through dirs and buttons.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using static GameRun;

// Jobs 25-28: a job from port to port, rumours in the tavern, the tutorial's tasks, the treasure map and
// the treasure island.
public class WorkTests
{
	static void SailTo(int area)
	{
		// Opens the map, picks the location and sets sail; the wait gives the voyage and the
		// arrival handling time to finish before the next assertion.
		GameRun.Do("click Button_Map", "click Location_" + area, "click Button_SetSailPivot", "wait 90");
	}

	[Fact]
	public void ACargoJobTakenInPortPaysForEachUnitDeliveredToItsTown()
	{
		NewGameInPort();
		GameRun.Do("click Button_Window_Job");
		Job job = Player.job;
		Assert.Equal(eJob.cargo, job.GetJobType());
		Assert.Equal(Trl.GetFormat("tJobCargoStart", Map.GetLocationName(job.GetArea()), Cargo.GetName(job.cargo), "" + job.price), Text("Window_Job/text"));
		// Closing with Button_Close keeps the offered job, unlike Button_DontTake in the next
		// test.
		GameRun.Do("click Window_Job/Button_Close");
		// Three units of the job's cargo go into the first manifest's hold, so pay is 3 x
		// job.price.
		Player.manifest[0].hold.Add(job.cargo, 3);
		int gold = Player.gold, pay = job.price * 3;

		SailTo(job.GetArea());
		Assert.Equal(Trl.GetFormat("tJobCargoDelivered", "" + pay), Text("JobEnd/Text"));
		Assert.Equal(gold + pay, (int)Player.gold);
		// Arrival pays, removes that cargo from the hold and clears the job.
		Assert.Equal(0, Player.manifest[0].hold.GetCount(job.cargo));
		Assert.False(Player.job.Has());
		GameRun.Do("click JobEnd/Button_Close");
		Assert.NotNull(GameObject.Find("IngameUI"));
		GameRun.NoErrors();
	}

	[Fact]
	public void AJobEndsWithItsOwnAnswerAtAnotherPortWithoutCargoOrWhenNotTaken()
	{
		NewGameInPort();
		GameRun.Do("click Button_Window_Job", "click Window_Job/Button_Close");
		// other is the first of areas 102 to 104 that is not the job's destination.
		int to = Player.job.GetArea(), other = new[] { 102, 103, 104 }.First(a => a != to);
		SailTo(other);
		Assert.Equal(Trl.Get("tJobCargoWrongPort"), Text("JobEnd/Text"));
		Assert.False(Player.job.Has());

		GameRun.Do("click JobEnd/Button_Close", "click Button_Window_Job", "click Window_Job/Button_Close");
		SailTo(Player.job.GetArea());
		// A second job, reached with an empty hold, gets the no-cargo answer.
		Assert.Equal(Trl.Get("tJobCargoNoCargo"), Text("JobEnd/Text"));

		GameRun.Do("click JobEnd/Button_Close", "click Button_Window_Job", "click Button_DontTake");
		Assert.False(Player.job.Has());
		Assert.NotNull(GameObject.Find("IngameUI"));
		SailTo(101);
		// A refused job brings no JobEnd window on arrival.
		Assert.Null(GameObject.Find("JobEnd"));
		GameRun.NoErrors();
	}

	[Fact]
	public void ARumourBoughtInTheTavernAddsAMissionNearby()
	{
		NewGameInPort();
		int missions = Player.GetMissionsNum();
		GameRun.Do("click Button_MissionManager");
		Assert.Equal(Trl.Get("tRumors"), Text("MissionManager/Rumors/Text"));
		Assert.Equal("2 " + Trl.Get("tcoins"), Text("Button_Rumors_0/Price"));
		// Only one rumour is offered.
		Assert.Null(GameObject.Find("Button_Rumors_1"));
		GameRun.Do("click Button_Rumors_0");
		// The new game's gold less the 2-coin price.
		Assert.Equal(8, (int)Player.gold);
		Assert.Equal(missions + 1, Player.GetMissionsNum());
		Mission added = Player.mis.Last(m => m != null);
		Assert.Equal(eMission.cargo, added.type);
		// The added mission lies within 160 miles of area 101.
		Assert.True(Map.GetDistanceInMiles(101, added.area) <= 160);
		Assert.Equal(Trl.Get("tHadRumors") + "\n\n" + added.GetDescription(), Text("MissionManager/Result/Text"));

		GameRun.Do("click MissionManager/Button_Close", "click Button_MissionManager");
		// Once bought, the tavern has no rumours left.
		Assert.Equal(Trl.Get("tNoRumors"), Text("MissionManager/Rumors/Text"));
		Assert.Null(GameObject.Find("Button_Rumors_0"));
		GameRun.NoErrors();
	}

	[Fact]
	public void AJobGoesToATownWithin500MilesWhenThereIsOne()
	{
		NewGameInPort();
		Player.maxMap = 3;
		GameRun.Do("click Button_Map", "click Button_CloseMap");
		Player.day = 5;
		GameRun.Do("click Button_Window_Job");
		Assert.Equal(eJob.cargo, Player.job.GetJobType());
		// With maxMap raised and day 5, the offered job is still a cargo run to a town under 500
		// miles from area 101.
		Assert.True(Map.GetDistanceInMiles(101, Player.job.GetArea()) < 500);
		GameRun.NoErrors();
	}

	[Fact]
	public void RumoursNeedTheirPriceAndLaterTasksBringMissionsByThemselves()
	{
		NewGameInPort();
		Player.gold = 1;
		GameRun.Do("click Button_MissionManager", "click Button_Rumors_0");
		// With 1 gold, under the 2-coin price, the result shows the no-cash text and gold is
		// unchanged.
		Assert.Equal(Trl.Get("tNoRumorsNoCash"), Text("MissionManager/Result/Text"));
		Assert.Equal(1, (int)Player.gold);

		// Every mission is removed, so any cargo mission found later must be new.
		foreach (Mission m in Player.mis.Where(m => m != null).ToList())
			Player.RemoveMission(m);
		// At task 14, arriving in a port adds a cargo mission with no rumour bought.
		Player.task = 14;
		GameRun.Do("click MissionManager/Button_Close");
		SailTo(102);
		Assert.Contains(Player.mis, m => m != null && m.type == eMission.cargo);
		GameRun.NoErrors();
	}

	[Fact]
	public void TheTutorialMovesOnInPortAndSwapsTheFirstShip()
	{
		GameRun.NewUser();
		GameRun.Do("click Button_Play", "wait 60", "click Button_Ship_UI_Tasks");
		Assert.Equal(Trl.Get("tTask_0"), Text("Ship_UI_Tasks/status"));
		GameRun.Do("click Ship_UI_Tasks/Button_Close");

		// The floating cargo was picked up (task 1); in Maracaibo the tasks go on, each opening the task window.
		Player.task = 1;
		// Sailing into 101 at task 1 starts the chain; each close of the task window lets the next
		// task open, with up to three tries to reach task 4.
		SailTo(101);
		for (int i = 0; i < 3 && Player.task < 4; i++)
			GameRun.Do("click Ship_UI_Tasks/Button_Close", "wait 30");
		Assert.Equal(4, Player.task);
		Assert.Equal(Trl.Get("tTask_4"), Text("Ship_UI_Tasks/status"));
		Manifest ship = Player.manifest.Single(m => m.IsShip());
		// By task 4 the first ship has been swapped for the type-304 one named tFirstShipName, and
		// gold is 60.
		Assert.Equal(304, ship.typeID);
		Assert.Equal(Trl.Get("tFirstShipName"), ship.myName);
		Assert.Equal(60, (int)Player.gold);

		// The ketch is under control at once: repairing it completes task 4.
		GameRun.Do("click Ship_UI_Tasks/Button_Close", "click Button_Ship_UI_Repairs");
		// The repairs window joins the type name and ship name with a single space.
		Assert.Equal(ShipData.GetTypeName(304) + " " + ship.myName, Text("Ship_UI_Repairs/shipName"));
		GameRun.Do("click Button_FullRepair", "click Ship_UI_Repairs/Button_Close", "wait 30");
		// The full repair completes task 4.
		Assert.Equal(5, Player.task);
		GameRun.NoErrors();
	}

	[Fact]
	public void TasksWaitForTheHudAndTheirPlace()
	{
		GameRun.NewUser();
		GameRun.Do("click Button_Play", "wait 60");
		Player.task = 1;
		GameRun.Do("click Button_Map", "wait 60");
		// While the map is open the task stays at 1; it moves to 2 only after the map closes and
		// the task window is dismissed.
		Assert.Equal(1, Player.task);
		GameRun.Do("click Button_CloseMap", "wait 60", "click Ship_UI_Tasks/Button_Close", "wait 60");
		Assert.Equal(2, Player.task);
		Assert.Equal(267, Player.area);

		Player.task = 10;
		SailTo(101);
		// Arriving in area 101 with task 10 sets it to 9.
		Assert.Equal(9, Player.task);
		GameRun.NoErrors();
	}

	/// <summary>
	/// One grid step per letter; the island grid lies in x and z, with N as +z.
	/// </summary>
	static readonly Dictionary<char, Vector3> dirs = new Dictionary<char, Vector3> {
		{ 'N', new Vector3(0, 0, 1) }, { 'S', new Vector3(0, 0, -1) }, { 'E', new Vector3(1, 0, 0) }, { 'W', new Vector3(-1, 0, 0) } };
	/// <summary>
	/// Suffixes of the direction buttons, Button_North and so on.
	/// </summary>
	static readonly Dictionary<char, string> buttons = new Dictionary<char, string> { { 'N', "North" }, { 'S', "South" }, { 'E', "East" }, { 'W', "West" } };

	// The walks (N, S, E, W) from one cell to another, each going on until water or rock.
	static string Route(Vector3 from, Vector3 to)
	{
		// seen maps each reached cell to the letters that reach it; breadth-first order gives the
		// fewest walks.
		var seen = new Dictionary<Vector3, string> { { from, "" } };
		var queue = new Queue<Vector3>();
		queue.Enqueue(from);
		while (queue.Count > 0)
		{
			Vector3 c = queue.Dequeue();
			if (c == to) return seen[c];
			foreach (var d in dirs)
			{
				// A walk moves MoveTime(c, d) cells along d; a result of 0 leaves n equal to c,
				// which is already seen and so skipped.
				Vector3 n = c + d.Value * TreasureIsland.MoveTime(c, d.Value);
				if (!seen.ContainsKey(n)) { seen[n] = seen[c] + d.Key; queue.Enqueue(n); }
			}
		}
		// Unreachable goal; the caller's foreach over the result would then throw.
		return null;
	}

	[Fact]
	public void ATreasureMapLeadsToTheIslandWhereTheMarkedCellHoldsTheChest()
	{
		NewGameInPort();
		GameRun.Do("click Button_Window_TreasureMap");
		Assert.Equal(Trl.Get("tCurrentTreasureMap_None"), Text("Window_TreasureMap/mapText"));
		// Without a map the window shows the none text and no Show on map button.
		Assert.Null(GameObject.Find("Button_ShowOnMap"));
		GameRun.Do("click Window_TreasureMap/Button_Close");

		Assert.True(Player.FoundNextTreasureMap());
		int island = Player.currTreasureIslandId, town = Player.currTreasureIslandTownId;
		// A second call while a map is held returns false and keeps the same island.
		Assert.False(Player.FoundNextTreasureMap());
		Assert.Equal(island, Player.currTreasureIslandId);
		GameRun.Do("click Button_Window_TreasureMap");
		string info = Trl.Get("tCurrentTreasureMap_Info");
		// Only the part of tCurrentTreasureMap_Info before its first placeholder is compared,
		// since the rest is filled in.
		Assert.StartsWith(info.Substring(0, info.IndexOf('{')), Text("Window_TreasureMap/mapText"));
		Assert.Contains(Map.GetLocationName(town), Text("Window_TreasureMap/mapText"));
		GameRun.Do("click Button_ShowOnMap");
		// Show on map must leave an active TextMesh labelled with the treasure island's name.
		Assert.Contains(Engine.AllGameObjects, g => g.activeInHierarchy && g.GetComponent<TextMesh>() && g.GetComponent<TextMesh>().text == Trl.Get("tLocNameTreasureIsland"));

		// Out into the open world, and over to the island.
		GameRun.Do("click Map StartOpenWorld", "wait 60");
		Location loc = Map.GetLocation(Player.area);
		float k = Map.instance.scroll.transform.localScale.x / (Map.instance.mileMul * OpenWorldGenerator.unitsPerMile);
		// Dividing the map offset by k turns it into world units; the map's y becomes the world's
		// z on the next line.
		Vector3 d = (Map.FindTreasureIslandById(island).Pos() - loc.Pos()) / k;
		ShipControl.GetShip().transform.position += new Vector3(d.x, 0, d.y);
		GameRun.Do("wait 200");
		// The wait lets the ship arrive, and the dock button then offers the treasure island.
		Assert.Equal(Trl.Get("tDockOnTreasureIsland"), Text("Window_OpenWorldLocations/Button_Dock/Text"));
		// A new map skips the islands within 50 miles of the ship.
		Assert.DoesNotContain((int?)island, Enumerable.Range(0, 20).Select(i => Map.SelectRandomTreasureIsland()?.treasureIslandId));
		GameRun.Do("click Button_Dock", "wait 60");
		Assert.Equal("TreasureIsland", Application.loadedLevelName);

		// Digging at the start finds nothing; the walks to the mark and a dig there find the chest.
		IslandSailor sailor = GameObject.Find("IslandSailor").GetComponent<IslandSailor>();
		GameRun.Do("click Button_Dig");
		Assert.Null(GameObject.Find("TreasureIsland/Chest"));
		// A dig off the mark leaves GetTreasureMap at 1.
		Assert.Equal(1, Player.GetTreasureMap());
		// The mark's world position is turned into grid form to compare with posM.
		Vector3 goal = TreasureIsland.World2Map(GameObject.Find("TreasureIsland/Mark").transform.position);
		foreach (char c in Route(TreasureIsland.start, goal))
			GameRun.Do("click Button_" + buttons[c], "click Button_Walk", "wait 400");
		Assert.Equal(goal, sailor.posM);
		GameRun.Do("click Button_Dig");
		Assert.NotNull(GameObject.Find("TreasureIsland/Chest"));
		Assert.Contains(Player.GetTreasureMap(), new[] { -1, 2 });

		GameRun.Do("click Button_BackToShip", "wait 90");
		Assert.Equal("sea", Application.loadedLevelName);
		GameRun.NoErrors();
	}

	[Fact]
	public void AWalkGoesOnUntilWaterOrRockAndRestartGoesBackToTheStart()
	{
		NewGameInPort();
		Player.FoundNextTreasureMap();
		// Loads the island scene directly after getting a map, with no voyage.
		Application.LoadLevel("TreasureIsland");
		GameRun.Do("wait 10");
		IslandSailor sailor = GameObject.Find("IslandSailor").GetComponent<IslandSailor>();
		Vector3 start = TreasureIsland.start;
		int n = TreasureIsland.MoveTime(start, dirs['N']);
		Assert.True(n > 0);
		// n cells north end where another north walk is 0, and south from the start is 0 at once.
		Assert.Equal(0, TreasureIsland.MoveTime(start + dirs['N'] * n, dirs['N']));
		Assert.Equal(0, TreasureIsland.MoveTime(start, dirs['S']));
		GameRun.Do("click Button_South", "click Button_Walk", "wait 100");
		// A blocked walk leaves the sailor where it was.
		Assert.Equal(start, sailor.posM);
		GameRun.Do("click Button_North", "click Button_Walk", "wait 400");
		Assert.Equal(start + dirs['N'] * n, sailor.posM);
		// posM stays in step with the sailor's transform.
		Assert.Equal(sailor.posM, TreasureIsland.World2Map(sailor.transform.position));
		GameRun.Do("click Button_Restart");
		Assert.Equal(start, sailor.posM);
		// The same way again shows its arrows from the start.
		GameRun.Do("click Button_North");
		// Choosing north again shows one arrow for each cell of that walk.
		Assert.Equal(n, Engine.AllGameObjects.Count(g => g.activeInHierarchy && g.name.StartsWith("arrowPrefab")));
		GameRun.NoErrors();
	}
}

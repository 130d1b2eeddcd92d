/*
 * Each test starts a fresh game through the GameRun helpers, sets Player fields the way a save
 * further into the game would hold them, drives the game by typed clicks and waits, and asserts on
 * Player state and window texts before checking that no errors were logged. Two steering helpers,
 * FightUntil and ShellTheFort, play the ship frame by frame: each step reads positions, feeds a
 * desired turn to Wheel (which keeps track of the held side between calls), may fire, and then
 * waits 5 frames. NewGameInBrig and the SailToFight and NewGameInPort helpers must run before them
 * so that a player ship and enemies exist.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using static GameRun;

// Jobs 4, 5, 10, 11 and 12: the world map and the open world, and how fights end: victory, defeat, bases taken
// and besieged, towns conquered. Outcomes come from the fight itself (broadsides, mortar shells, the enemy fire).
public class TravelTests
{

	// Under sail in battle mode, turns to bring the nearest enemy abeam and fires the broadside that bears,
	// until the window appears or the frames run out.
	static void FightUntil(string window, int steps)
	{
		// A window counts as done once GameObject.Find returns an object for its name.
		FightUntil(() => GameObject.Find(window), steps);
	}

	static void FightUntil(System.Func<bool> done, int steps)
	{
		Ship me = ShipControl.GetShip();
		GameRun.Do("click ShipControl ChangeShipMode -1", "click Button_SailOn", "click Button_SailOnBack");
		int held = 0;
		// done is checked before every step, so a window that is already showing means no step
		// runs.
		for (int i = 0; i < steps && !done(); i++)
		{
			// When no enemy is within 5000, the step only waits.
			Ship enemy = ShipsManager.FindNearestEnemy(me, 5000);
			if (enemy)
			{
				float b = Bearing(me, enemy.transform.position);
				// The wanted turn puts the enemy at ±90: at b = 30 (starboard bow) the turn is
				// -60, so the wheel goes left and the bearing grows toward 90; at b = -120 the
				// turn is -30, also left, so the bearing rises toward -90.
				held = Wheel(b > 0 ? b - 90 : b + 90, held);
				// 0 for an enemy to starboard (positive bearing), 1 for port; the same number goes
				// to SetBattery and to CastFire.
				int side = b > 0 ? 0 : 1;
				// Fires only within 20 degrees of abeam: at b = 75, |75 - 90| = 15 fires, and at b
				// = 60 it does not.
				if (Mathf.Abs(Mathf.Abs(b) - 90) < 20)
				{
					GameRun.Do("click ShipControl SetBattery " + side);
					if (ShipControl.Instance().CastFire((batteryDirection)side))
						GameRun.Do("click ShipControl FireAuto");
				}
			}
			GameRun.Do("wait 5");
		}
		// Turns the wheel loose at the end so the ship is not left turning for whatever the test
		// does next.
		Wheel(0, held);
	}

	// A new game whose player sails a brig with balls bought in the port instead of the sloop, as a save holds it.
	static Manifest NewGameInBrig()
	{
		NewGameInPort();
		// The sloop is marked inactive first, so the brig added next is the ship the player sails.
		ShipControl.GetShip().manifest.activeShip = false;
		Manifest brig = Player.AddShip(601);
		// Round shot for the broadsides that FightUntil fires.
		brig.hold.Add(eCargo.ball, 200);
		return brig;
	}

	[Fact]
	public void SailingToAPortTakesTimeFeeAndGivesExperience()
	{
		GameRun.NewUser();
		GameRun.Do("click Button_Play", "wait 60", "click Button_Map", "click Location_101");
		Assert.Contains("49 miles", GameObject.Find("LocationDescription").GetComponent<TextMesh>().text);
		// A hidden location takes no click.
		GameRun.Do("click Location_260");
		Assert.Equal(Trl.Get("tLocName_101"), GameObject.Find("LocationName").GetComponent<TextMesh>().text);
		GameRun.Do("click Button_SetSailPivot", "wait 90");
		Assert.Equal(101, Player.area);
		// The voyage started in the evening of the first mission and moves the clock to 18.
		Assert.Equal(18, Player.hour);
		Assert.Equal(2, Player.GetExperience());
		GameRun.NoErrors();
	}

	[Fact]
	public void DamageDealtBeforeATripCountsCompressedAsExperience()
	{
		GameRun.NewUser();
		GameRun.Do("click Button_Play", "wait 60");
		Player.missionDamage = 150;
		GameRun.Do("click Button_Map", "click Location_101", "click Button_SetSailPivot", "wait 90");
		// The 150 damage is expected to add 125 experience, on top of the 2 that the trip itself
		// gives, as in the test above.
		Assert.Equal(125 + 2, Player.GetExperience());
		GameRun.NoErrors();
	}

	[Fact]
	public void InTheOpenWorldTheWindTurnsTheShortWayToTheHeading()
	{
		NewGameInPort();
		GameRun.Do("click Button_Map", "click Map StartOpenWorld", "wait 60");
		Weather weather = Engine.AllGameObjects.Select(g => g.GetComponent<Weather>()).First(w => w != null);
		// The wind starts at 0 and the ship heads 350; the short way round is 10 degrees down
		// through 360, so a wind that went the long way would end below 350.
		weather.transform.eulerAngles = Vector3.zero;
		ShipControl.GetShip().transform.eulerAngles = new Vector3(0, 350, 0);
		GameRun.Do("wait 300");
		Assert.InRange(Weather.windAngle, 350f, 360f);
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
		// The hour is read before the switch so that the test can assert the switch did not
		// advance it.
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
		SailToFight(2);
		Assert.Equal(260, Player.area);
		// The player gives no input: the test waits in 30-frame steps, up to 600 times, for the
		// pirates to sink the ship.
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

	[Fact]
	public void SinkingThePiratesIsAVictoryWithExperience()
	{
		NewGameInBrig();
		SailToFight(1);
		int exp = Player.GetExperience();
		FightUntil("VictoryWindow", 3000);
		Assert.True(GameObject.Find("VictoryWindow"));
		Assert.StartsWith(Trl.Get("tExperience") + " +", GameObject.Find("VictoryWindow/Text").GetComponent<TextMesh>().text);
		Assert.True(Player.GetExperience() > exp);
		GameRun.NoErrors();
	}

	[Fact]
	public void BeatingTheGuardsOfThePirateBaseCapturesIt()
	{
		NewGameInBrig();
		Player.maxBaseArea = -1; // as a save past tutorial task 8 holds it: the first base shows on the map
		GameRun.Do("click Button_Map", "click Location_0");
		Assert.Contains("guarded by 1 pirate ship", GameObject.Find("LocationDescription").GetComponent<TextMesh>().text);
		GameRun.Do("click Button_SetSailPivot", "wait 90");
		Assert.Equal(0, Player.area);
		Assert.True(GameObject.Find("Mission").GetComponent<Mission_AttackBase>());
		FightUntil("VictoryWindow", 3000);
		Assert.Contains(Trl.Get("tBaseCaptured"), GameObject.Find("VictoryWindow/Text").GetComponent<TextMesh>().text);
		Assert.Equal(0, Player.maxBaseArea);
		// The captured base shows up as a building manifest in area 0 holding 30 balls.
		Assert.Contains(Player.manifest, mb => mb.area == 0 && mb.type == eManifest.building && mb.hold.GetCount(eCargo.ball) == 30);
		GameRun.NoErrors();
	}

	// In sail mode the ship sails to a shell's reach (170) off the line of the fort's guns, then along that line,
	// back and forth, turning about away from the fort, its mortar turned to the fort's side, and fires
	// whenever a gun comes abeam. A course inside 65 degrees of the wind is bent out of it.
	static void ShellTheFort(int steps)
	{
		Ship me = ShipControl.GetShip();
		CannonFort[] guns = Object.FindObjectsOfType(typeof(CannonFort)).Cast<CannonFort>().ToArray();
		// mid is the mean position of the fort's guns.
		Vector3 mid = guns.Aggregate(Vector3.zero, (a, g) => a + g.transform.position) / guns.Length;
		Vector3 q = guns.Last().transform.position - guns.First().transform.position, sea = me.transform.position - mid;
		q.y = sea.y = 0;
		q = q.normalized;
		// Removing sea's part along q makes sea perpendicular to the gun line, so off and lateral
		// below are the ship's coordinates across and along that line; with guns at x = 0 and x =
		// 100 and the ship at (50, 0, -300), q = (1, 0, 0) and sea = (0, 0, -1).
		sea = (sea - q * Vector3.Dot(sea, q)).normalized;
		GameRun.Do("click ShipControl ChangeShipMode 1", "click ShipControl ChangeShipMode 1", "click Button_SailOn", "click Button_SailOnBack");
		// go 0 is the approach, and ±1 is the direction of travel along q; mortar holds the side
		// the mortar was last turned to, with 0 meaning not turned yet.
		int held = 0, go = 0, mortar = 0;
		for (int i = 0; i < steps && !GameObject.Find("VictoryWindow"); i++)
		{
			Vector3 from = me.transform.position - mid;
			from.y = 0;
			float off = Vector3.Dot(from, sea), lateral = Vector3.Dot(from, q);
			// The run along the line starts once the ship is within 25 of the 170 reach, heading
			// toward the far end; it turns back after passing 120 beyond mid.
			if (go == 0 && Mathf.Abs(off - 170) < 25)
				go = lateral < 0 ? 1 : -1;
			else if (go != 0 && go * lateral > 120)
				go = -go;
			// Along the line, the sideways term steers back to 170 off: at off = 180 it is -sea *
			// 0.5, and at off = 200 it is (30 * 0.05 = 1.5) clamped to 0.8.
			Vector3 heading = go == 0 ? mid + sea * 170 - me.transform.position : q * go - sea * Mathf.Clamp((off - 170) * 0.05f, -0.8f, 0.8f);
			heading.y = 0;
			Vector3 upwind = -Weather.windDir;
			upwind.y = 0;
			// a is the signed angle from upwind to the heading about the up axis; a heading at a =
			// 30 is replaced by upwind turned 65 degrees to that side.
			float a = Mathf.Atan2(Vector3.Dot(Vector3.Cross(upwind, heading), Vector3.up), Vector3.Dot(upwind, heading)) * 180 / Mathf.PI;
			if (Mathf.Abs(a) < 65)
				heading = Quaternion.Euler(0, a < 0 ? -65 : 65, 0) * upwind;
			// Going along q the fort lies on the side away from the sea.
			int side = Vector3.Dot(Vector3.Cross(Vector3.up, q * go), -sea) > 0 ? 1 : -1;
			float turn = Bearing(me, me.transform.position + heading);
			// A turn of more than 120 degrees during the run means a reversal, and feeding -side *
			// 180 makes Wheel turn the bow away from the fort's side.
			held = Wheel(go != 0 && Mathf.Abs(turn) > 120 ? -side * 180 : turn, held);
			// The inner loop runs only when the side changes: 2 clicks (port) or 6 clicks
			// (starboard) from the start position, and 4 clicks to swap sides.
			for (; go != 0 && mortar != side; mortar = side)
				for (int k = 0; k < (mortar == 0 ? (side < 0 ? 2 : 6) : 4); k++)
					GameRun.Do("click ShipControl MoveMortar");
			foreach (CannonFort gun in Object.FindObjectsOfType(typeof(CannonFort)))
			{
				float d = (gun.transform.position - me.transform.position).magnitude;
				// A gun within 1.5 degrees of abeam on the fort's side and 158 to 185 away, around
				// the 170 reach, draws one shell; the break keeps it to one shell per step.
				if (go != 0 && Mathf.Abs(Bearing(me, gun.transform.position) - side * 90) < 1.5f && d > 158 && d < 185)
				{
					GameRun.Do("click ShipControl FireMortar");
					break;
				}
			}
			GameRun.Do("wait 5");
		}
	}

	[Fact]
	public void ConqueringATownTakesItsShipsAndItsFort()
	{
		Manifest brig = NewGameInBrig();
		// The task, the upgrade and at least 20 shells are what the attack-button test below shows
		// the Button_AttackTown needs.
		Player.task = 19;
		brig.upgrade.Add(24);
		brig.hold.Add(eCargo.explball, 40);
		int gold = Player.GetGold();
		GameRun.Do("click Button_Map", "click Location_103");
		Assert.True(GameObject.Find("Button_AttackTown"));
		GameRun.Do("click Button_AttackTown", "wait 90");
		Assert.Equal(103, Player.area);
		Assert.True(ShipsManager.IsEnemyShip(eParty.player));
		// The town's ships are sunk first; only when no enemy ship is left does the mortar work on
		// the fort begin.
		FightUntil(() => !ShipsManager.IsEnemyShip(eParty.player), 3000);
		ShellTheFort(8000);
		Assert.Contains(Trl.Get("tTownConquered"), GameObject.Find("VictoryWindow/Text").GetComponent<TextMesh>().text);
		Assert.True(Player.IsTownConquered(103));
		Assert.Equal(gold + 1000, Player.GetGold());
		GameRun.NoErrors();
	}

	[Fact]
	public void AHiddenPortFoundInTheOpenWorldPaysOnceAndTakesTheShipIn()
	{
		NewGameInPort();
		GameRun.Do("click Button_Map", "click Map StartOpenWorld", "wait 60");
		Assert.True(Player.openWorld);
		Assert.False(GameObject.Find("Button_Dock"));
		// Over the sea to the smugglers' hidden port (as far as the open world's scale makes it).
		Location port = Map.GetLocation(1002);
		// k is the number of map units per open-world unit, so dividing the map offset by k gives
		// the world offset, with the map's y becoming the world's z.
		float k = Map.instance.scroll.transform.localScale.x / (Map.instance.mileMul * OpenWorldGenerator.unitsPerMile);
		Vector3 d = (port.Pos() - Map.GetLocation(Player.area).Pos()) / k;
		ShipControl.GetShip().transform.position += new Vector3(d.x, 0, d.y);
		int gold = Player.GetGold();
		GameRun.Do("wait 200");
		Assert.Equal(Trl.Get("tHiddenPort") + " " + port.GetName(), GameObject.Find("Window_OpenWorldLocations/Button_Dock/Text").GetComponent<TextMesh>().text);
		Assert.Equal(gold + 1000, Player.GetGold());
		GameRun.Do("wait 200");
		// The second wait shows that the 1000-gold reward for the find is not paid again.
		Assert.Equal(gold + 1000, Player.GetGold());
		GameRun.Do("click Button_Dock", "wait 120");
		Assert.Equal(1002, Player.area);
		GameRun.NoErrors();
	}

	[Fact]
	public void ABaseIsBesiegedOnlyOnEveryTwentyFifthDayOnceTheLadderIsClimbed()
	{
		NewGameInPort();
		// A second own ship at 102 lets Button_SwitchToTown reach that port without a voyage.
		Player.AddShip(101).area = 102;
		Player.task = 29; // as a save far into the game holds it: bases 0-4 taken
		Player.maxBaseArea = 4;
		Player.day = 24;
		GameRun.Do("click Button_Map", "click Location_102", "click Button_SwitchToTown", "wait 90");
		Assert.Equal(102, Player.area);
		Assert.True(Player.special.GetBaseUnderSiege() < 0);

		// Day 24 brought no siege and day 25 does, as the test's name says.
		Player.day = 25;
		GameRun.Do("click Button_Map", "click Location_101", "click Button_SwitchToTown", "wait 90");
		int under = Player.special.GetBaseUnderSiege();
		Assert.InRange(under, 1, 3);
		Assert.Equal(Trl.GetFormat("tBaseUnderSiege", Map.GetLocationName(under)), GameObject.Find("MessageBoxWindow/Text").GetComponent<TextMesh>().text);
		GameRun.NoErrors();
	}

	[Fact]
	public void TheAttackButtonNeedsTheTaskAMortarWithShellsAndAForeignTown()
	{
		NewGameInPort();
		Manifest sloop = ShipControl.GetShip().manifest;
		GameRun.Do("click Button_Map", "click Location_103");
		Assert.False(GameObject.Find("Button_AttackTown"));
		Assert.False(GameObject.Find("Button_NoAttackTown"));

		Player.task = 19;
		GameRun.Do("click Location_103");
		Assert.False(GameObject.Find("Button_AttackTown"));
		Assert.True(GameObject.Find("Button_NoAttackTown"));

		sloop.upgrade.Add(24);
		sloop.hold.Add(eCargo.explball, 19);
		GameRun.Do("click Location_103");
		// 19 shells still leave only the disabled button; the 20th shell enables the attack.
		Assert.True(GameObject.Find("Button_NoAttackTown"));
		sloop.hold.Add(eCargo.explball, 1);
		GameRun.Do("click Location_103");
		Assert.True(GameObject.Find("Button_AttackTown"));
		Assert.False(GameObject.Find("Button_NoAttackTown"));

		Player.homeParty = Map.GetLocation(102).party; // in the service of Coro's nation
		GameRun.Do("click Location_102");
		Assert.False(GameObject.Find("Button_AttackTown"));
		Assert.False(GameObject.Find("Button_NoAttackTown"));
		GameRun.NoErrors();
	}

	[Fact]
	public void LeavingAPortForATownAtLevelSixMeetsPiratesOnTheWay()
	{
		NewGameInPort();
		// A save past the first tasks, at level 6. Leaving 101 for 102 on day 0 at 18 o'clock gives
		// the encounter hour (101 + 102 + 0 + 18) % 24 = 5, in the pirates' band.
		Player.task = 19;
		// One point past the level 6 threshold; the next assertion confirms the level.
		Player.AddExperience(Player.ExpPerLevel(6) + 1);
		Assert.Equal(6, Player.GetLevel());
		GameRun.Do("click Button_Map", "click Location_102", "click Button_SetSailPivot", "wait 90");
		Assert.Contains(Player.area, new[] { 260, 263 });
		Mission m = Player.tmpMission;
		Assert.Equal(Player.area, m.area);
		Assert.Equal(eMission.meetPirates, m.type);
		Assert.Equal(Map.GetLocationName(Player.area), GameObject.Find("PortName/text").GetComponent<TextMesh>().text);
		Ship enemy = ShipsManager.FindNearestEnemy(ShipControl.GetShip(), 5000);
		Assert.Equal(m.party, enemy.party);
		GameRun.NoErrors();
	}

	[Fact]
	public void BreakingTheSiegeOfOwnBaseFreesIt()
	{
		GameRun.NewUser();
		GameRun.Do("click Button_Play", "wait 60");
		// A save far into the game (bases 0-4 taken, map part 2 open) whose base 2 is under siege, in a frigate.
		Player.task = 29;
		Player.maxBaseArea = 4;
		Player.maxMap = 2;
		Player.special.SetBaseUnderSiege(2);
		GameRun.Do("click Button_Map", "click Location_101", "click Button_SetSailPivot", "wait 90");
		Assert.Equal(Trl.GetFormat("tBaseUnderSiege", Map.GetLocationName(2)), GameObject.Find("MessageBoxWindow/Text").GetComponent<TextMesh>().text);
		// The current ship is set inactive and a new ship with 400 balls is added, so FightUntil
		// fights in the new ship.
		ShipControl.GetShip().manifest.activeShip = false;
		Player.AddShip(901).hold.Add(eCargo.ball, 400);
		// ButtonClose dismisses the siege message before the map can be used.
		GameRun.Do("click ButtonClose", "click Button_Map", "click Location_2", "click Button_SetSailPivot", "wait 90");
		Assert.Equal(2, Player.area);
		int exp = Player.GetExperience();
		FightUntil("VictoryWindow", 3000);
		// The victory text's experience figure has to equal the gain that was actually measured
		// across the fight.
		Assert.Equal(Trl.Get("tSiegeEnd") + "\n\n" + Trl.Get("tExperience") + " +" + (Player.GetExperience() - exp),
			GameObject.Find("VictoryWindow/Text").GetComponent<TextMesh>().text);
		Assert.True(Player.special.GetBaseUnderSiege() < 0);
		GameRun.NoErrors();
	}
}

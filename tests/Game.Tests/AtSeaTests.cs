/*
 * End-to-end tests that start a fresh game at sea and drive it through GameRun.Do commands (clicks
 * on buttons, messages sent to named objects, and waits), then check ship state, hold contents and
 * on-screen texts. Each test begins with NewGame, which signs in a new user and presses Play.
 * ToFight adds a fight mission through SailToFight, while SailTo and BoardFirstCargo steer the
 * player's ship with the Wheel and Bearing helpers in steps of five-tick waits. Every loop has a
 * cap on its turns, so a ship that never arrives ends the loop and leaves the check after it to
 * fail instead of hanging the run. Every test ends with GameRun.NoErrors.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;
using static GameRun;

// Jobs 6-9 and 15: sailing and gunnery, boarding, the hand-to-hand fight, wrecks, repairs at sea.
public class AtSeaTests
{
	// A new game: the first mission at sea (area 267, a floating cargo).
	static Ship NewGame()
	{
		GameRun.NewUser();
		GameRun.Do("click Button_Play", "wait 60");
		// The ship is read only after the wait, once the mission started by Play has had time to
		// run.
		return ShipControl.GetShip();
	}

	// A new game, then a fight mission with one enemy at 260 (as a bought rumour would add), sailed to by the map.
	static Ship ToFight()
	{
		NewGame();
		SailToFight(1);
		// The ship is fetched again after SailToFight instead of keeping the one from NewGame; the
		// mortar test does the same.
		return ShipControl.GetShip();
	}

	// Sails the player's ship to within reach of the target with full sails, then takes the sails down.
	static void SailTo(Func<Vector3> target, float reach)
	{
		Ship me = ShipControl.GetShip();
		GameRun.Do("click Button_SailOn", "click Button_SailOnBack");
		// Wheel returns the setting it left the wheel at, and that value is passed back in on the
		// next call, so each steering step starts from the last one.
		int held = 0;
		// The target is asked for again on every turn, so a moving target is followed. The loop
		// stops within reach of the target or after 400 steps of five ticks each.
		for (int i = 0; i < 400 && (me.transform.position - target()).magnitude > reach; i++)
		{
			held = Wheel(Bearing(me, target()), held);
			GameRun.Do("wait 5");
		}
		// The wheel is centred before the sails are lowered, so the ship is not left turning.
		Wheel(0, held);
		GameRun.Do("click Button_SailOff", "click Button_SailOffBack");
	}

	// Boards the first mission's floating cargo: sailed to, stopped beside it, its boarding button.
	static Ship BoardFirstCargo(Ship me)
	{
		// The first ship that is not the player's own is taken as the cargo.
		Ship cargo = ShipsManager.GetAllShips().First(s => s != me);
		SailTo(() => cargo.transform.position, 40);
		// The boarding button can appear some ticks after the ship stops, so this polls for it up
		// to 40 times. The click that follows is sent even if the button never showed.
		for (int i = 0; i < 40 && !Ship_UI_Abordage.buttonVisible; i++)
			GameRun.Do("wait 15");
		GameRun.Do("click Button_Abordage");
		return cargo;
	}

	[Fact]
	public void BroadsidesFiredAtAnEnemyHitIt()
	{
		Ship me = ToFight();
		me.manifest.hold.Add(eCargo.ball, 60); // as bought in a port
		Ship enemy = ShipsManager.FindNearestEnemy(me, 2000);
		// Hull plus hullLeft is the damage measure for the enemy: the loop below runs until that
		// sum drops.
		float hull = enemy.manifest.hull + enemy.manifest.hullLeft;
		// Changing the mode by -1 from the starting mode gives guns mode, and the reload message
		// is expected with it.
		GameRun.Do("click ShipControl ChangeShipMode -1");
		Assert.Equal(eShipMode.guns, me.mode);
		Assert.Equal(Trl.Get("tReloadMode"), Text("Message/text"));
		// Under sail, the ship is turned to bring the enemy abeam; the broadside on that side fires once it bears.
		GameRun.Do("click Button_SailOn", "click Button_SailOnBack");
		int held = 0;
		for (int i = 0; i < 300 && enemy.manifest.hull + enemy.manifest.hullLeft >= hull; i++)
		{
			float b = Bearing(me, enemy.transform.position);
			// Steering aims to put the enemy at a bearing of ±90 degrees. For example, an enemy at
			// bearing 30 gives a wheel input of -60, and one at -70 gives 20.
			held = Wheel(b > 0 ? b - 90 : b + 90, held);
			// Firing needs the bearing within 5 degrees of abeam and the enemy closer than 130.
			if (Mathf.Abs(Mathf.Abs(b) - 90) < 5 && (enemy.transform.position - me.transform.position).magnitude < 130)
				GameRun.Do("click ShipControl SetBattery " + (b > 0 ? 0 : 1), "click ShipControl FireAuto");
			GameRun.Do("wait 5");
		}
		Assert.True(enemy.manifest.hull + enemy.manifest.hullLeft < hull);
		// Cargo index 0 counts round shot: it must have dropped below the 60 added, and the ammo
		// text on screen must show the same count.
		Assert.True(me.GetCargoCount(0) < 60);
		Assert.Equal("" + me.GetCargoCount(0), Text("ShipControl/ammoText_0"));
		GameRun.NoErrors();
	}

	[Fact]
	public void ShipControlsNeedTheirCargoTheirModeAndTheirTurn()
	{
		Ship me = NewGame();
		CannonBattery right = me.GetBattery(batteryDirection.right);
		// Outside guns mode, SetAmmo 1 leaves the battery on round shot; it takes chain shot only
		// after the switch to guns mode.
		GameRun.Do("click ShipControl SetAmmo 1");
		Assert.Equal(eCargo.ball, right.GetAmmo());
		GameRun.Do("click ShipControl ChangeShipMode -1", "click ShipControl SetAmmo 1");
		Assert.Equal(eCargo.chainball, right.GetAmmo());

		// With no barrel traps in the hold, ThrowBarrel creates no trap.
		GameRun.Do("click ShipControl ThrowBarrel", "wait 15");
		Assert.Null(UnityEngine.Object.FindObjectOfType(typeof(BarrelTrap)));
		me.manifest.hold.Add(eCargo.barrelTrap, 2);
		GameObject control = GameObject.Find("ShipControl");
		control.SendMessage("ThrowBarrel");
		// Two throws are sent back to back, yet only one of the two barrels leaves the hold.
		control.SendMessage("ThrowBarrel");
		GameRun.Do("wait 5");
		Assert.Equal(1, me.GetCargoCount((int)eCargo.barrelTrap));
		Assert.NotNull(UnityEngine.Object.FindObjectOfType(typeof(BarrelTrap)));

		me.manifest.hold.Add(eCargo.rum, 2);
		// Two UseRum clicks use only one of the two rums.
		GameRun.Do("click ShipControl UseRum", "click ShipControl UseRum");
		Assert.Equal(1, me.GetCargoCount((int)eCargo.rum));
		Assert.True(me.UsesRum());

		me.manifest.hold.Add(eCargo.explball, 3);
		// Without the mortar upgrade, which the mortar test adds as upgrade 24, FireMortar spends
		// no explosive shell.
		GameRun.Do("click ShipControl FireMortar");
		Assert.Equal(3, me.GetCargoCount((int)eCargo.explball));
		GameRun.NoErrors();
	}

	[Fact]
	public void FloatingCargoIsBoardedAndPickedUp()
	{
		Ship me = NewGame();
		Ship cargo = BoardFirstCargo(me);
		Assert.Equal(Trl.Get("tPickupCargo"), Text("abordageScreen/title"));
		Assert.Equal(Trl.Get("tCargoFloating"), Text("abordageScreen/name2"));
		int tools = cargo.manifest.hold.GetCount(eCargo.tools);

		// GetCargo opens the slider for tools. Setting it halfway must read as four of them in the
		// slider text, with four spaces before the count.
		GameRun.Do("click Ship_UI_Abordage GetCargo " + (int)eCargo.tools, "click Slider_x1 SetVal 0.5");
		Assert.Equal(Cargo.GetName(eCargo.tools) + "    4x", Text("helper/sliderText"));
		GameRun.Do("click Button_End");
		Assert.Equal(4, me.manifest.hold.GetCount(eCargo.tools));
		// Ending the slider moves exactly four tools from the cargo's hold into the player's hold,
		// and the weight text shows the new total against the hold size.
		Assert.Equal(tools - 4, cargo.manifest.hold.GetCount(eCargo.tools));
		Assert.Equal(me.manifest.hold.GetTotalWeight() + "/" + me.manifest.hold.GetSize(), Text("abordageScreen/weight1"));

		// Leaving the boarding screen and waiting must close the screen and set a task on the
		// player.
		GameRun.Do("click Button_EndAbordage", "wait 60");
		Assert.False(GameObject.Find("abordageScreen"));
		Assert.True(Player.task > 0);
		GameRun.NoErrors();
	}

	[Fact]
	public void BoardingOffersOnlyWhatFits()
	{
		Ship me = NewGame();
		Ship cargo = BoardFirstCargo(me);
		// A floating cargo offers neither take-all nor capture.
		Assert.False(GameObject.Find("Button_AbordageTakeAll"));
		Assert.False(GameObject.Find("Button_AbordageCaptureShip"));

		// With the slider at 1, the player takes as many tools as fit, which leaves no free space.
		GameRun.Do("click Ship_UI_Abordage GetCargo " + (int)eCargo.tools, "click Slider_x1 SetVal 1", "click Button_End");
		Assert.Equal(0, me.manifest.hold.GetFreeSpace());
		// Asking for jewelry with a full hold shows the no-space window instead of the slider, and
		// moves nothing.
		GameRun.Do("click Ship_UI_Abordage GetCargo " + (int)eCargo.jewelry);
		Assert.True(GameObject.Find("noSpaceWondow"));
		Assert.False(GameObject.Find("Ship_UI_Abordage/helper"));
		Assert.Equal(0, me.manifest.hold.GetCount(eCargo.jewelry));

		GameRun.Do("click noSpaceWondow/Button_Close", "click Button_EndAbordage");
		// Closing the boarding screen leaves the cargo ship in existence.
		Assert.True(cargo);
		GameRun.NoErrors();
	}

	[Fact]
	public void HandToHandFightGoesOnUntilASideStrikes()
	{
		Ship me = ToFight();
		Ship enemy = ShipsManager.FindNearestEnemy(me, 2000);
		SailTo(() => enemy.transform.position, 20);
		// The enemy is within fighting reach, yet the start-fight button is still absent at this
		// point.
		Assert.NotNull(ShipsManager.FindShipToFight(me));
		Assert.False(GameObject.Find("Button_StartFight"));

		// After the player gains upgrade 24, the ship keeps closing on the enemy until the
		// start-fight button shows, for up to 400 steps.
		Player.upgrade.Add(24);
		GameRun.Do("click Button_SailOn", "click Button_SailOnBack");
		int held = 0;
		for (int i = 0; i < 400 && !GameObject.Find("Button_StartFight"); i++)
		{
			held = Wheel(Bearing(me, enemy.transform.position), held);
			GameRun.Do("wait 5");
		}
		GameRun.Do("click Button_StartFight");
		Assert.True(Ship_UI_Fight.fight);
		int crew = me.manifest.crew, enemyCrew = enemy.manifest.crew;
		GameRun.Do("wait 90");
		// While the fight runs, the state line reads the "we fire" or the "enemy fires" text
		// followed by a number.
		Assert.Matches("^(" + Trl.Get("tWeFire") + "|" + Trl.Get("tEnemyFire") + ") [0-9]+$", Text("fightScreen/state"));
		// The fight is polled for up to 60 waits of 30 ticks. It must end with one side under a
		// white flag, both crews smaller than before, and the in-game UI shown again.
		for (int i = 0; i < 60 && Ship_UI_Fight.fight; i++)
			GameRun.Do("wait 30");
		Assert.False(Ship_UI_Fight.fight);
		Assert.True(me.party == eParty.whiteFlag || enemy.party == eParty.whiteFlag);
		Assert.True(me.manifest.crew < crew && enemy.manifest.crew < enemyCrew);
		Assert.True(IngameUI.IsVisible());
		GameRun.NoErrors();
	}

	[Fact]
	public void AWreckIsLootedOnceWhenStoppedBesideIt()
	{
		Ship me = NewGame();
		Transform wreck = ((Wreck)UnityEngine.Object.FindObjectOfType(typeof(Wreck))).transform;
		// The first wait must bring up the hint to stop by the wreck before any sailing is done.
		GameRun.Do("wait 150");
		Assert.Equal(Trl.Get("tStopToLootWreck"), Text("Message/text"));
		int gold = Player.gold;
		// The ship sails to within 80 of the wreck and stops; gold is then polled until the loot
		// arrives.
		SailTo(() => wreck.position, 80);
		for (int i = 0; i < 20 && Player.gold == gold; i++)
			GameRun.Do("wait 30");
		int found = Player.gold - gold;
		// The loot must lie between 22 and 76 gold, and the message box text must start with that
		// amount.
		Assert.InRange(found, 22, 76);
		Assert.StartsWith(Trl.GetFormat("tWreckLooted", "" + found), Text("MessageBoxWindow/Text"));
		// The long wait after closing the message checks that staying beside the wreck adds no
		// second loot.
		GameRun.Do("click ButtonClose", "wait 300");
		Assert.Equal(gold + found, (int)Player.gold);
		GameRun.NoErrors();
	}

	[Fact]
	public void ARepairKitMendsADamagedShip()
	{
		Ship me = NewGame();
		Player.special.AddRepairKit(1);
		// The hull and sails are damaged before the window opens, so the window shows one kit and
		// the text offering a kit repair.
		me.manifest.hull -= 40;
		me.manifest.sail -= 20;
		GameRun.Do("click Button_Window_RepairKit");
		Assert.Equal("1", Text("Window_RepairKit/text_6"));
		Assert.Equal(Trl.Get("tRepairsRapairKit"), Text("Window_RepairKit/text_7"));
		GameRun.Do("click Window_RepairKit RepairNow");
		// One kit restores both hull and front sail to full, uses up the kit, and switches the
		// texts to the no-kit versions.
		Assert.Equal(1f, me.HullCondition(true));
		Assert.Equal(1f, me.SailConditionFront());
		Assert.Equal(0, Player.special.GetRepairKitCount());
		Assert.Equal("0", Text("Window_RepairKit/text_6"));
		Assert.Equal(Trl.Get("tRepairsRapairKitNo"), Text("Window_RepairKit/text_7"));
		GameRun.Do("click Window_RepairKit/Button_Close");
		Assert.True(IngameUI.IsVisible());
		GameRun.NoErrors();
	}

	[Fact]
	public void FieldRepairsNeedDamageTheirSkillAndTheirMaterial()
	{
		Ship me = NewGame();
		Player.special.AddRepairKit(1);
		me.manifest.hold.Add(eCargo.wood, 2);
		// RepairNow on an undamaged ship must leave the kit unused.
		GameRun.Do("click Button_Window_RepairKit", "click Window_RepairKit RepairNow");
		Assert.Equal(1, Player.special.GetRepairKitCount());

		me.manifest.hull -= 40;
		int hull = me.manifest.hull;
		// With wood in the hold but without the skill, RepairHull changes nothing and shows the
		// no-wood text.
		GameRun.Do("click Window_RepairKit RepairHull");
		Assert.Equal(hull, me.manifest.hull);
		Assert.Equal(Trl.Get("tRepairsWoodNo"), Text("Window_RepairKit/text_1"));

		Player.upgrade.Add(19);
		// After upgrade 19 is added, the window is closed and opened again before the hull repair
		// is tried a second time. This time it adds 5 to the hull and switches to the wood text.
		GameRun.Do("click Window_RepairKit/Button_Close", "click Button_Window_RepairKit", "click Window_RepairKit RepairHull");
		Assert.Equal(hull + 5, me.manifest.hull);
		Assert.Equal("1", Text("Window_RepairKit/text_0"));
		Assert.Equal(Trl.Get("tRepairsWood"), Text("Window_RepairKit/text_1"));
		GameRun.NoErrors();
	}

	[Fact]
	public void AMortarShellBurstsOnceOnTheShipItHitsAndTurnsAsItsOwnerTurnsIt()
	{
		Ship me = NewGame();
		// The mortar is added to the ship's own upgrades before the fight mission is set up; the
		// ship is then fetched again.
		me.manifest.upgrade.Add(24); // the mortar, as bought
		SailToFight(1);
		me = ShipControl.GetShip();
		me.manifest.hold.Add(eCargo.explball, 1);
		Ship enemy = ShipsManager.FindNearestEnemy(me, 2000);
		float hull = enemy.manifest.hull + enemy.manifest.hullLeft;
		GameRun.Do("click ShipControl FireMortar");
		CannonBall_Mortar shell = (CannonBall_Mortar)UnityEngine.Object.FindObjectOfType(typeof(CannonBall_Mortar));
		// The enemy is turned to the player's heading, so the offset along the player's forward
		// below is also along the enemy's.
		enemy.transform.rotation = me.transform.rotation;
		// The loop ends when the shell object is gone, or after 100 steps. On each step the enemy
		// is kept at sea level under the falling shell, 5 ahead of it along the player's heading.
		for (int i = 0; i < 100 && shell; i++)
		{
			// The enemy sails under the falling shell.
			enemy.transform.position = new Vector3(shell.transform.position.x, 0, shell.transform.position.z) + me.transform.forward * 5;
			GameRun.Do("wait 5");
		}
		Assert.True(enemy.manifest.hull + enemy.manifest.hullLeft < hull);
		// Exactly one active explosion must remain, so the shell burst only once even though the
		// enemy stayed beneath it.
		Assert.Single(Engine.AllGameObjects, go => go.activeInHierarchy && go.name == "expl(Clone)");

		// A turn sent by the mortar's owner in a match.
		me.OnRemoteMoveMortar(90);
		// A remote turn of 90 must set the mortar's local yaw to 90, to three decimal places.
		Assert.Equal(90, me.GetMortar().transform.localEulerAngles.y, 3);
		GameRun.NoErrors();
	}

	[Fact]
	public void AMerchantTypeShipIsKeptWhenItsCrewStrikes()
	{
		NewGame();
		Player.CreateBoughtShip(281); // a type whose tens digit is 8
		Manifest m = Player.manifest.Single(x => x.typeID == 281);
		// All 100 crew are hit. The merchant-type ship must stay in the player's manifest, moved
		// to area 0 and no longer the active ship.
		m.ship.HitCrewDirect(100, eParty.num);
		Assert.Contains(m, Player.manifest);
		Assert.Equal(0, m.area);
		Assert.False(m.activeShip);
		GameRun.NoErrors();
	}

	[Fact]
	public void ADoubleLoadIsOfRoundShotTwoAGun()
	{
		Ship me = ToFight();
		me.manifest.hold.Add(eCargo.explball, 20);
		// The starting round-shot count is the base for the final check.
		int balls = me.GetCargoCount(0);
		CannonBattery right = me.GetBattery(batteryDirection.right);
		// Double is chosen after the explosive balls: the guns are loaded with two round balls each, which the hold lacks.
		GameRun.Do("click ShipControl ChangeShipMode -1", "click ShipControl SetBattery 0", "click ShipControl SetAmmo 3",
			"click ShipControl SetDouble", "wait 600", "click ShipControl FireAuto");
		Assert.True(right.IsDouble());
		Assert.Equal(eCargo.ball, right.GetAmmo());
		Assert.Equal("X", Text("ShipControl/batteryInfo_0"));
		Assert.Equal(20, me.GetCargoCount((int)eCargo.explball));

		me.manifest.hold.Add(eCargo.ball, 40);
		GameRun.Do("wait 600", "click ShipControl FireAuto");
		// Only one double volley, the one after the 40 balls are added, may have used round shot.
		// For example, a battery with 8 guns would leave balls + 40 - 16.
		Assert.Equal(balls + 40 - 2 * right.GetExistingCannons(), me.GetCargoCount(0));
		Assert.Equal(20, me.GetCargoCount((int)eCargo.explball));
		GameRun.NoErrors();
	}
}

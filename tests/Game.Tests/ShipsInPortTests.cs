/*
 * Drives a running game through GameRun.Do UI commands and checks the port's ship windows against
 * the Player state they change: gold, the manifest list, crew and the warehouse. Every test starts
 * from InPort, which sets gold only after the new game reaches area 101, so each expected sum
 * starts from a known amount. AtBase builds on InPort by adding a warehouse and a shipyard
 * manifest to area 0 and sailing there. Assertions read displayed text, whether GameObjects exist
 * and the placeholder's isEnabled flag, and every test ends by calling GameRun.NoErrors.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using static GameRun;

// Jobs 14, 16-23: the ships in port — repairs, repaint, rename, sale, scrapping, the fleet list, crew,
// buying (as far as the code goes), building from blueprints, the ship types table.
public class ShipsInPortTests
{
	// A new game's trip to the first port (Maracaibo, a medium Spanish town), then gold as a save holds it.
	static Manifest InPort(int gold)
	{
		NewGameInPort();
		// Fails at once if the trip ended anywhere but area 101, which the later expectations
		// depend on.
		Assert.Equal(101, Player.area);
		Player.gold = gold;
		// Single throws unless the player owns exactly one ship, so tests that add ships do so
		// after this call.
		return Player.manifest.Single(m => m.IsShip());
	}

	static bool Enabled(string path)
	{
		// Reads the placeholder's isEnabled flag rather than whether the button exists; a path
		// that isn't found makes GetComponent run on null and throw instead of returning false.
		return GameObject.Find(path).GetComponent<ScenePlaceholder>().isEnabled;
	}

	[Fact]
	public void RepairsMendOneUnitOrAllForGold()
	{
		Manifest m = InPort(1000);
		m.hull = 60;
		m.hullLeft = 80;
		m.sailBack = 50;
		GameRun.Do("click Button_Ship_UI_Repairs");
		// The three figures follow the fields set above: hull, hullLeft, then the maximum of 100;
		// the sail line shows sail, sailBack 50 and 60.
		Assert.Equal("Hull  60/80/100", Text("Ship_UI_Repairs/statusHull"));
		Assert.Equal("Sails  60/50/60", Text("Ship_UI_Repairs/statusSail"));
		// 40 + 20 hull units at 2, 10 sail units at 2.
		Assert.Equal(Trl.Get("tFullRepairPrice") + ": 140", Text("Ship_UI_Repairs/fullRepairPrice"));

		// One hull unit costs 2, the unit price the full repair price is built from.
		GameRun.Do("click Button_RepairHull");
		Assert.Equal(61, m.hull);
		Assert.Equal(998, (int)Player.gold);
		Assert.Equal("Hull  61/80/100", Text("Ship_UI_Repairs/statusHull"));

		// Full repair takes the remaining 138 (140 less the 2 already paid) and brings both hull
		// fields to 100 and both sail fields to 60.
		GameRun.Do("click Button_FullRepair");
		Assert.Equal(new[] { 100, 100, 60, 60 }, new[] { m.hull, m.hullLeft, m.sail, m.sailBack });
		Assert.Equal(998 - 138, (int)Player.gold);
		// With nothing left to mend, the price text is empty and the full repair button is
		// disabled.
		Assert.Equal("", Text("Ship_UI_Repairs/fullRepairPrice"));
		Assert.False(Enabled("Ship_UI_Repairs/Button_FullRepair"));
		GameRun.NoErrors();
	}

	[Fact]
	public void RepairsStopWhenGoldRunsShort()
	{
		Manifest m = InPort(5);
		m.hull = 50;
		m.sail = 50;
		GameRun.Do("click Button_Ship_UI_Repairs", "click Button_FullRepair");
		// Two units bought at 2 each, then a third is unaffordable.
		Assert.Equal(1, (int)Player.gold);
		// The check covers hull and sail together, so it holds however the two bought units were
		// split between them.
		Assert.Equal(102, m.hull + m.sail);
		// With 1 gold the single-unit button is disabled, and clicking it anyway takes nothing.
		Assert.False(Enabled("Ship_UI_Repairs/Button_RepairHull"));
		GameRun.Do("click Button_RepairHull");
		Assert.Equal(1, (int)Player.gold);
		GameRun.NoErrors();
	}

	[Fact]
	public void RepaintChargesForThePaintedPartsAndKeepsTheColours()
	{
		Manifest m = InPort(100);
		// The sloop's deck (6.3 x 22 units) and hull sides (5.5 x 22, twice) by their areas.
		GameRun.Do("click Button_Ship_UI_Repaint", "click Button_Color_3");
		Assert.Equal(Trl.Get("tPrice") + ": 6", Text("Ship_UI_Repaint/priceText"));
		GameRun.Do("click Button_NextColorType", "click Button_Color_4");
		Assert.Equal(Trl.Get("tRepaintPartHull"), Text("Ship_UI_Repaint/typeText"));
		// The shown price is the total for every part given a new colour so far, so it goes from 6
		// to 12, and 12 is what Button_Repaint takes.
		Assert.Equal(Trl.Get("tPrice") + ": 12", Text("Ship_UI_Repaint/priceText"));
		GameRun.Do("click Button_Repaint");
		Assert.Equal(88, (int)Player.gold);
		// Index 0 holds the first part coloured (Button_Color_3) and index 1 the hull
		// (Button_Color_4).
		Assert.Equal(new Color(0.6f, 0.1f, 0.1f), m.customColors[0]);
		Assert.Equal(new Color(0.1f, 0.2f, 0.5f), m.customColors[1]);
		Assert.True(IngameUI.IsVisible());

		GameRun.Do("click Button_Exit", "wait 60", "click Button_Play", "wait 60");
		Manifest loaded = Player.manifest.Single(x => x.IsShip());
		// Exit and Play reload the saved game; the colours are compared through ColorToInt rather
		// than Color equality.
		Assert.Equal(Manifest.ColorToInt(new Color(0.6f, 0.1f, 0.1f)), Manifest.ColorToInt(loaded.customColors[0]));
		GameRun.NoErrors();
	}

	[Fact]
	public void RepaintWithoutGoldIsRefusedAndThePreviewReverts()
	{
		Manifest m = InPort(0);
		// GetCustomColors reads what the ship model shows, which the colour buttons change as a
		// preview before payment.
		Color before = m.ship.GetCustomColors()[0];
		GameRun.Do("click Button_Ship_UI_Repaint", "click Button_Color_3");
		Assert.Equal(new Color(0.6f, 0.1f, 0.1f), m.ship.GetCustomColors()[0]);
		Assert.False(Enabled("Ship_UI_Repaint/Button_Repaint"));
		GameRun.Do("click Button_Repaint", "click Ship_UI_Repaint/Button_Close");
		// Closing without paying puts back the model's earlier colour and leaves customColors
		// null.
		Assert.Equal(before, m.ship.GetCustomColors()[0]);
		Assert.Null(m.customColors);
		GameRun.NoErrors();
	}

	[Fact]
	public void RenameTakesTheTypedNameForItsPrice()
	{
		Manifest m = InPort(100);
		GameRun.Do("click Button_Ship_UI_Rename", "type inputName Black Pearl", "click Button_Rename");
		Assert.Equal("Black Pearl", m.myName);
		// Renaming costs 10 gold here.
		Assert.Equal(90, (int)Player.gold);
		Assert.True(IngameUI.IsVisible());
		GameRun.NoErrors();
	}

	[Fact]
	public void RenameChecksTheName()
	{
		Manifest m = InPort(100);
		string name = m.myName;
		// Neither an untouched field nor an emptied one changes the name or takes gold.
		GameRun.Do("click Button_Ship_UI_Rename", "click Button_Rename");
		Assert.Equal(name, m.myName);
		Assert.Equal(100, (int)Player.gold);
		GameRun.Do("type inputName", "click Button_Rename");
		Assert.Equal(name, m.myName);
		GameRun.Do("type inputName Sea<Wolf>;of:the/Seven", "click Button_Rename");
		// Each of < > ; : comes out as a space, which is why two spaces follow Wolf, and nothing
		// from the slash on is kept.
		Assert.Equal("Sea Wolf  of the", m.myName);

		Player.gold = 5;
		GameRun.Do("click Button_Ship_UI_Rename");
		// With 5 gold the info text ends with the gold-missing message, and the typed name is
		// refused.
		Assert.EndsWith(Trl.Get("tRenameShipGoldMissing"), Text("Ship_UI_Rename/infoText"));
		GameRun.Do("type inputName Cheap", "click Button_Rename");
		Assert.Equal("Sea Wolf  of the", m.myName);
		Assert.Equal(5, (int)Player.gold);
		GameRun.NoErrors();
	}

	[Fact]
	public void SellingAShipPaysItsPrice()
	{
		InPort(0);
		// Adds a second ship of type 201, so one can be sold while the sloop remains.
		Player.CreateBoughtShip(201);
		Manifest cutter = Player.manifest.Single(x => x.typeID == 201);
		GameRun.Do("click Button_Ship_UI_SellShip");
		// The sell window offers the added type-201 ship, its type name and own name joined by two
		// spaces.
		Assert.Equal(ShipData.GetTypeName(201) + "  " + cutter.myName, Text("Ship_UI_SellShip/textName"));
		int price = cutter.GetSellPrice();
		Assert.Equal(Trl.Get("tPrice") + ": " + price, Text("Ship_UI_SellShip/textPrice"));
		GameRun.Do("click Button_SellShip");
		// Gold started at 0, so it now equals GetSellPrice exactly.
		Assert.Equal(price, (int)Player.gold);
		Assert.DoesNotContain(cutter, Player.manifest);
		// After the sale the controlled ship is the type-101 one.
		Assert.Equal(101, ShipControl.GetShip().manifest.typeID);
		Assert.True(IngameUI.IsVisible());

		// The last ship sold leaves nothing to sell again.
		GameRun.Do("click Button_Ship_UI_SellShip", "click Button_SellShip", "click Button_Ship_UI_SellShip");
		Assert.Equal("", Text("Ship_UI_SellShip/textName"));
		int gold = Player.gold;
		GameRun.Do("click Button_SellShip");
		// With no ship listed, selling pays nothing.
		Assert.Equal(gold, (int)Player.gold);
		// Nor anything to scrap or to rename for gold.
		GameRun.Do("click Ship_UI_SellShip/Button_Close", "click Button_Ship_UI_Recycle");
		Assert.False(Enabled("Ship_UI_Recycle/Button_Recycle"));
		GameRun.Do("click Ship_UI_Recycle/Button_Close", "click Button_Ship_UI_Rename", "type inputName Black Pearl", "click Button_Rename");
		// Renaming with no ship left takes no gold.
		Assert.Equal(gold, (int)Player.gold);
		GameRun.NoErrors();
	}

	[Fact]
	public void TheFleetListSetsWhichShipsSailAndTheirOrder()
	{
		Manifest sloop = InPort(0);
		Player.CreateBoughtShip(201);
		Player.CreateBoughtShip(304);
		// The wait lets the port hint refresh; with three ships it is tMissionNoMapPort formatted
		// with 2.
		GameRun.Do("wait 60");
		Assert.Equal(string.Format(Trl.Get("tMissionNoMapPort"), 2), Text("NoMapInPort/text"));
		GameRun.Do("click Button_Ship_UI_Ships");
		// A line's text_0 holds the ship's own name and text_1 its type name; lines follow
		// manifest order, so the type-304 ship added last is Line_2.
		Assert.Equal(sloop.myName, Text("Ship_UI_Ships/Line_0/text_0"));
		Assert.Equal(ShipData.GetTypeName(304), Text("Ship_UI_Ships/Line_2/text_1"));
		GameRun.Do("list Line_2", "click Line_2/Button_StayInPort", "wait 60");
		Manifest ketch = Player.manifest.Single(x => x.typeID == 304);
		// Staying in port clears activeShip and swaps the line's button for Set sail, leaving two
		// ships ready.
		Assert.False(ketch.activeShip);
		Assert.Null(GameObject.Find("Ship_UI_Ships/Line_2/Button_StayInPort"));
		Assert.NotNull(GameObject.Find("Ship_UI_Ships/Line_2/Button_SetSail"));
		Assert.Equal(2, Player.GetNumberOfShipsReadyToSail());

		GameRun.Do("click Line_2/Button_SetSail");
		Assert.True(ketch.activeShip);

		// Change order on Line_1 moves the type-201 ship to the front of the manifest's ships,
		// which the reopened list then shows on Line_0.
		GameRun.Do("click Line_1/Button_ChangeShipOrder");
		Assert.Equal(201, Player.manifest.First(x => x.IsShip()).typeID);
		GameRun.Do("click Button_Close", "click Button_Ship_UI_Ships");
		Assert.Equal(ShipData.GetTypeName(201), Text("Ship_UI_Ships/Line_0/text_1"));
		// Line_1 now holds the sloop, and Center gives control to that ship's object.
		GameRun.Do("click Line_1/Button_Center");
		Assert.Same(sloop.ship, ShipControl.GetShip());
		GameRun.NoErrors();
	}

	[Fact]
	public void AShipShortOfItsMinimumCrewCannotSail()
	{
		Manifest m = InPort(0);
		m.crew = 5;
		// CheckCrew is called after lowering crew so the ship's state follows the new count.
		m.CheckCrew();
		GameRun.Do("wait 60");
		Assert.Equal(Trl.Get("tNoShipReadyToSail2"), Text("NoMapInPort/text"));
		// The hint's box lies over the map button.
		GameRun.Do("click Button_Map");
		// No Button_CloseMap means the map did not open.
		Assert.Null(GameObject.Find("Button_CloseMap"));
		GameRun.Do("click Button_Ship_UI_Ships");
		// The fleet list shows Button_NoCrew in place of Set sail for a ship short of crew.
		Assert.NotNull(GameObject.Find("Line_0/Button_NoCrew"));
		Assert.Null(GameObject.Find("Line_0/Button_SetSail"));
		GameRun.NoErrors();
	}

	[Fact]
	public void HiringAndDismissingCrew()
	{
		Manifest m = InPort(100);
		GameRun.Do("click Button_Window_Crew");
		// Window_Crew.crew is the town's pool of sailors, read after the window opens.
		int pool = Window_Crew.crew, price = Player.HirePrice(), rep = (int)(Player.GetReputationCaptain() * 100);
		GameRun.Do("click Button_Dismiss10");
		Assert.Equal(10, m.crew);
		Assert.Equal(pool + 10, Window_Crew.crew);
		// Dismissing 10 left 10 aboard, shown against a capacity of 20, and put them back in the
		// pool.
		Assert.Equal(Trl.Get("tCrew") + "  10/20", Text("Window_Crew/text"));
		GameRun.Do("click Button_Hire1");
		Assert.Equal(11, m.crew);
		Assert.Equal(100 - price, (int)Player.gold);
		// The pool after one hire is pool + 9: ten returned, one taken.
		Assert.Equal(string.Format(Trl.Get("tHirePrice"), pool + 9, price), Text("Window_Crew/textCrew"));
		GameRun.Do("click Window_Crew/Button_Close");
		// 9 dismissed net: -1 - 0.9 gives -1.
		Assert.Equal(rep - 1, (int)(Player.GetReputationCaptain() * 100));
		// The reputation change is reported in the message once the window closes.
		Assert.Equal(string.Format(Trl.Get("tCaptainReputationChange"), "-1"), Text("Message/text"));
		GameRun.NoErrors();
	}

	[Fact]
	public void HiringStopsAtCapacityOrGold()
	{
		Manifest m = InPort(8);
		int price = Player.HirePrice();
		m.crew = 5;
		m.CheckCrew();
		Assert.False(m.activeShip);
		GameRun.Do("click Button_Window_Crew", "click Button_Hire100");
		// Hire 100 buys only what gold allows: 8 / price sailors with 8 % price left, so at a
		// price of 3 that would be 2 sailors and 2 gold.
		Assert.Equal(5 + 8 / price, m.crew);
		Assert.Equal(8 % price, (int)Player.gold);
		Player.gold = 1000;
		GameRun.Do("click Button_Hire100");
		// With 1000 gold the capacity of 20 becomes the limit.
		Assert.Equal(20, m.crew);
		Assert.Equal("0", Text("Window_Crew/Button_Hire1"));
		GameRun.Do("click Button_Dismiss100");
		// Dismiss 100 stops at zero crew.
		Assert.Equal(0, m.crew);
		GameRun.NoErrors();
	}

	// The first base (area 0) held with its warehouse and shipyard, as a save after taking it holds them;
	// the player sails there from Maracaibo.
	static Manifest AtBase(int gold)
	{
		Manifest m = InPort(gold);
		Player.maxBaseArea = 0;
		foreach (eBuilding b in new[] { eBuilding.Warehouse, eBuilding.Shipyard })
		{
			// Construct makes each building's manifest; placing it in area 0 and adding it to
			// Player's manifest list is what the warehouse lookup and the shipyard tests find
			// there.
			Manifest building = BData.Construct(b);
			building.area = 0;
			Player.AddManifest(building);
		}
		GameRun.Do("click Button_Map", "click Location_0", "click Button_SetSailPivot", "wait 90");
		Assert.Equal(0, Player.area);
		// Gold is set again after arrival, so the test starts from the given amount whatever the
		// trip did.
		Player.gold = gold;
		return m;
	}

	[Fact]
	public void ScrappingAShipFillsTheWarehouse()
	{
		Manifest m = AtBase(0);
		m.hull = 75;
		m.hold.Add(eCargo.wood, 5);
		GameRun.Do("click Button_Ship_UI_Recycle");
		// (75 + 100) / 10 wood from the hull and 5 from the hold; (60 + 60) / 10 sail cloth; 8 guns.
		Assert.Equal("17+5", Text("Ship_UI_Recycle/valueWood"));
		Assert.Equal("12", Text("Ship_UI_Recycle/valueSailcloth"));
		Assert.Equal("8", Text("Ship_UI_Recycle/valueGuns"));
		GameRun.Do("click Button_Recycle");
		Assert.DoesNotContain(m, Player.manifest);
		Manifest warehouse = Player.GetWarehouseManifestInThisBase();
		// The warehouse receives 17 + 5 = 22 wood, 12 sail cloth and 8 cannon.
		Assert.Equal(new[] { 22, 12, 8 }, new[] { warehouse.hold.GetCount(eCargo.wood), warehouse.hold.GetCount(eCargo.sailCloth), warehouse.hold.GetCount(eCargo.cannon) });
		GameRun.NoErrors();
	}

	[Fact]
	public void ScrappingNeedsAWarehouse()
	{
		Manifest m = InPort(0);
		GameRun.Do("click Button_Ship_UI_Recycle", "click Button_Recycle");
		// Maracaibo has no warehouse here, so Recycle leaves the ship in the manifest.
		Assert.Contains(m, Player.manifest);
		GameRun.NoErrors();
	}

	[Fact]
	public void TheShipyardsDiscountIsOnTheRepairsBought()
	{
		Manifest m = AtBase(5);
		m.hull = 50;
		GameRun.Do("click Button_Ship_UI_Repairs");
		// 50 hull units at 2, a tenth off at shipyard level 1; 5 gold buys two units.
		Assert.Equal(Trl.Get("tFullRepairPrice") + ": 100 - 10", Text("Ship_UI_Repairs/fullRepairPrice"));
		GameRun.Do("click Button_FullRepair");
		// The discount shows only in the total; hull rises by the two units bought.
		Assert.Equal(52, m.hull);
		Assert.Equal(1, (int)Player.gold);
		GameRun.NoErrors();
	}

	[Fact]
	public void BlueprintsBuildAShipAtTheShipyard()
	{
		AtBase(1000);
		// Type 201's plans are set to 100 and type 401's to 40.
		Player.RestoreShipPlans(201, 100);
		Player.RestoreShipPlans(401, 40);
		GameRun.Do("click Button_Window_ShipPlans");
		Assert.Equal(ShipData.GetClassName(eShipType.cutter) + "\n" + ShipData.GetClassName(eShipType.schooner) + "\n", Text("Window_ShipPlans/nameText"));
		// The first line is empty where the complete cutter plans get a build button; the schooner
		// shows its 40%.
		Assert.Equal("\n40%\n", Text("Window_ShipPlans/shipsText"));
		// The prices 450 and 700 at shipyard level 1 (factor 1.05 - 0.05, a hair under 1 in floats).
		Assert.Equal("449\n699\n", Text("Window_ShipPlans/crewText"));
		GameRun.Do("click Button_BuildShip(Clone)");
		// 1000 - 449 = 551.
		Assert.Equal(551, (int)Player.gold);
		Manifest built = Player.manifest.Single(x => x.typeID == 201);
		// The newly built ship takes control.
		Assert.Same(built.ship, ShipControl.GetShip());

		Player.gold = 400;
		GameRun.Do("click Button_Close", "click Button_Window_ShipPlans");
		// With 400 gold, under the 449 price, no build button is made and the complete plans show
		// as 100%.
		Assert.Null(GameObject.Find("Button_BuildShip(Clone)"));
		Assert.Equal("100%\n40%\n", Text("Window_ShipPlans/shipsText"));
		GameRun.NoErrors();
	}

	[Fact]
	public void BlueprintsNeedAShipyard()
	{
		InPort(5000);
		Player.RestoreShipPlans(201, 100);
		GameRun.Do("click Button_Window_ShipPlans");
		// Without a shipyard, complete plans get no build button even with 5000 gold.
		Assert.Null(GameObject.Find("Button_BuildShip(Clone)"));
		Assert.Equal("100%\n", Text("Window_ShipPlans/shipsText"));
		GameRun.NoErrors();
	}

	[Fact]
	public void TheShipTypesTableCountsTheFleet()
	{
		InPort(0);
		// Type 102 counts under the sloop class with the starting ship, so the first row reads 2,
		// and the next class, with no ships, shows a dash.
		Player.CreateBoughtShip(102);
		GameRun.Do("click Button_Window_ShipTypes");
		string[] names = Text("Window_ShipTypes/nameText").Split('\n'), counts = Text("Window_ShipTypes/shipsText").Split('\n');
		Assert.Equal(ShipData.GetClassName(eShipType.sloop), names[0]);
		Assert.Equal("2", counts[0]);
		Assert.Equal("-", counts[1]);
		Assert.Equal("60", Text("Window_ShipTypes/sailText").Split('\n')[0]);
		GameRun.NoErrors();
	}

	[Fact]
	public void TheShipyardSellsTheShipBookForGold()
	{
		Manifest sloop = InPort(980);
		MUI_data.SetFloat(eSlider.shipyardPriceMul, 0.5f); // as tutorial task 7 sets it
		GameRun.Do("click BuyShipButton");
		// Opening the shop gives control to a ship-book preview ship and hides the player's sloop.
		Assert.True(ShipControl.GetShip().manifest.isShipBook);
		Assert.False(sloop.ship.gameObject.activeSelf);
		Assert.Equal(ShipData.GetTypeName(101), Text("Window_ShipBook/nameText"));

		GameRun.Do("click Button_NextShip", "click Button_NextShip");
		Assert.Equal(201, ShipControl.GetShip().manifest.typeID);
		// Two steps forward reach type 201, whose price is GetBuyPrice halved by the 0.5
		// multiplier set above.
		int price = ShipControl.GetShip().manifest.GetBuyPrice() / 2;
		Assert.Equal(Trl.Get("tPrice") + ": " + price, Text("Window_ShipBook/priceText"));
		Player.gold = price - 1;
		GameRun.Do("click Button_BuyShip");
		// One gold short, the price text ends with the gold-missing message and no gold is taken.
		Assert.EndsWith(Trl.Get("tRenameShipGoldMissing"), Text("Window_ShipBook/priceText"));
		Assert.Equal(price - 1, (int)Player.gold);
		Player.gold = price;
		GameRun.Do("click Button_BuyShip");
		// Paying the exact price leaves 0.
		Assert.Equal(0, (int)Player.gold);

		// The shop's cutter is premium: not for gold here.
		GameRun.Do("click Button_NextShip");
		Assert.Equal(Trl.Get("tShipBookPremium"), Text("Window_ShipBook/priceText"));
		Assert.Null(GameObject.Find("Button_BuyShip"));
		GameRun.Do("click Button_PrevShip", "click Button_PrevShip", "click Button_PrevShip", "click Button_PrevShip");
		// Four steps back from the fourth entry go past the first and land on type 2181.
		Assert.Equal(2181, ShipControl.GetShip().manifest.typeID);

		GameRun.Do("click Window_ShipBook/Button_Close");
		// Closing removes every preview manifest and shows the sloop again; after the reload the
		// bought type-201 ship is still owned.
		Assert.DoesNotContain(Player.manifest, x => x.isShipBook);
		Assert.True(sloop.ship.gameObject.activeSelf);
		GameRun.Do("click Button_Exit", "wait 60", "click Button_Play", "wait 60");
		Assert.Contains(Player.manifest, x => x.IsShip() && x.typeID == 201);
		GameRun.NoErrors();
	}

	[Fact]
	public void TheShipyardButtonIsRemovedInSmallTowns()
	{
		InPort(0);
		GameRun.Do("click Button_Map", "click Location_102", "click Button_SetSailPivot", "wait 90");
		Assert.Equal(102, Player.area);
		// Area 102 is a small town, and the HUD there has no BuyShipButton.
		Assert.Null(GameObject.Find("IngameUI/BuyShipButton"));
		GameRun.NoErrors();
	}
}

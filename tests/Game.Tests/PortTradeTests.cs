using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;
using static GameRun;

// Jobs 13, 24, 29-32: the cargo shop, the base's buildings, skip day and news, allegiance and flag,
// skill points, the overviews.
public class PortTradeTests
{
	// A new game after its first trip, in the port of Maracaibo (101, Spanish), with 10 gold. The shop's
	// stock and the once-per-area shop reputation start afresh, as in a new process.
	static void InPort()
	{
		typeof(Ship_UI_Shop).GetField("m2", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
		typeof(CargoHold).GetField("lastArea", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, -1);
		Player.lastshopTransactionArea = -1;
		NewGameInPort();
	}

	// Base 0 owned as its capture leaves it (Player.Victory at area 0: warehouse, shipyard, farm), then
	// the trip there.
	static void SailToOwnBase(int gold)
	{
		Player.maxBaseArea = 0;
		foreach (eBuilding b in new[] { eBuilding.Warehouse, eBuilding.Shipyard, eBuilding.Farm })
		{
			Manifest m = BData.Construct(b);
			m.area = 0;
			Player.AddManifest(m);
		}
		Player.gold = gold;
		GameRun.Do("click Button_Map", "click Location_0", "click Button_SetSailPivot", "wait 90");
		Assert.Equal(0, Player.area);
	}

	static bool Active(string path)
	{
		return GameObject.Find(path) != null;
	}

	static bool Shown(string text)
	{
		return Engine.AllGameObjects.Any(go => go.activeInHierarchy && go.GetComponent<TextMesh>() != null && go.GetComponent<TextMesh>().text == text);
	}

	static Manifest Building(eBuilding b)
	{
		return Player.GetBuildingsInThisBase()[(int)b];
	}

	[Fact]
	public void ShopBuysAndSellsCargoInPort()
	{
		InPort();
		GameRun.Do("click Button_Ship_UI_Shop");
		Assert.Equal("0/400", Text("Ship_UI_Shop/weightText"));
		Assert.True(Shown("1500"));

		GameRun.Do("click Ship_UI_Shop BuyCargo 0", "click Slider_quantity SetVal 0.5");
		Assert.Equal("Cannonballs    5x ", Text("Ship_UI_Shop/sliderText"));
		Assert.Equal("5", Text("Ship_UI_Shop/goldText"));
		GameRun.Do("click Button_ProceedBuy");
		Assert.Equal(5, (int)Player.gold);
		Assert.Equal(5, Player.manifest[0].hold.GetCount(eCargo.ball));
		Assert.Equal("5/400", Text("Ship_UI_Shop/weightText"));
		Assert.True(Shown("1495"));

		GameRun.Do("click Ship_UI_Shop SellCargo 0", "click Slider_quantity SetVal 1.0", "click Button_ProceedSell");
		Assert.Equal(10, (int)Player.gold);
		Assert.Equal(0, Player.manifest[0].hold.GetCount(eCargo.ball));
		Assert.Equal("0/400", Text("Ship_UI_Shop/weightText"));
		GameRun.NoErrors();
	}

	[Fact]
	public void ShopLimitsByGoldAndSpaceAndGivesReputationOncePerTown()
	{
		InPort();
		// Sugar is cheap here (14), more than the 10 gold: the quantity helper stays closed.
		GameRun.Do("click Button_Ship_UI_Shop", "click Ship_UI_Shop BuyCargo 11");
		Assert.False(Active("Ship_UI_Shop/helper"));
		Assert.Equal(10, (int)Player.gold);

		// One jewelry (33, weight 40), then 360 balls fill the hold: 393 gold of trade, reputation +1 with
		// Spain when the shop closes.
		Player.gold = 1000;
		float rep = Player.GetReputation(eParty.spain);
		GameRun.Do("click Ship_UI_Shop BuyCargo 20", "click Slider_quantity SetVal 0.0");
		Assert.Equal("Jewelry    1x ", Text("Ship_UI_Shop/sliderText"));
		GameRun.Do("click Button_ProceedBuy", "click Ship_UI_Shop BuyCargo 0", "click Slider_quantity SetVal 1.0", "click Button_ProceedBuy");
		Assert.Equal(1, Player.manifest[0].hold.GetCount(eCargo.jewelry));
		Assert.Equal(360, Player.manifest[0].hold.GetCount(eCargo.ball));
		Assert.Equal(607, (int)Player.gold);
		GameRun.Do("click Ship_UI_Shop BuyCargo 1");
		Assert.True(Active("Ship_UI_Shop/noSpaceWondow"));
		GameRun.Do("click Button_CloseNoSpace", "click Button_Close");
		Assert.Equal("Reputation +1", Text("Message/text"));
		Assert.Equal(rep + 0.01f, Player.GetReputation(eParty.spain), 3);

		// A second trade in the same town gives no more.
		GameRun.Do("click Button_Ship_UI_Shop", "click Ship_UI_Shop SellCargo 0", "click Slider_quantity SetVal 1.0", "click Button_ProceedSell", "click Button_Close");
		Assert.Equal(967, (int)Player.gold);
		Assert.Equal(rep + 0.01f, Player.GetReputation(eParty.spain), 3);
		GameRun.NoErrors();
	}

	[Fact]
	public void BuildingsAreBuiltInTheOwnBaseAndKeptInTheSave()
	{
		InPort();
		SailToOwnBase(1000);
		Assert.Equal("Los Monjes", Text("PortName/text"));
		GameRun.Do("click Button_Ship_UI_Buildings", "click Lumbermill");
		Assert.Equal("Lumbermill", Text("Ship_UI_Building/bName"));
		Assert.Equal("Price 200", Text("Ship_UI_Building/bPrice"));
		Assert.Equal("Build", Text("Ship_UI_Building/Button_Build"));
		GameRun.Do("click Button_Build");
		Assert.Equal(800, (int)Player.gold);
		Assert.Equal(1, Building(eBuilding.Lumbermill).b_level);
		Assert.True(Active("Ship_UI_Buildings"));

		GameRun.Do("click Farm");
		Assert.Equal("Level 1", Text("Ship_UI_Building/bLevel"));
		Assert.Equal("Price 100", Text("Ship_UI_Building/bPrice"));
		GameRun.Do("click Button_Build", "click Button_Close", "click Button_Exit", "wait 60");

		GameRun.Restart();
		GameRun.Do("click Button_Play", "wait 60");
		Assert.Equal(0, Player.area);
		Assert.Equal(700, (int)Player.gold);
		Assert.Equal(1, Building(eBuilding.Lumbermill).b_level);
		Assert.Equal(2, Building(eBuilding.Farm).b_level);
		GameRun.NoErrors();
	}

	[Fact]
	public void BuildingsNeedTheirPredecessorGoldAndPremiumAndAskBeforeDemolishing()
	{
		InPort();
		SailToOwnBase(150);
		// The tavern needs a rum maker first.
		GameRun.Do("click Button_Ship_UI_Buildings", "click Tavern");
		Assert.Contains("Build the Rum distillery first.", Text("Ship_UI_Building/bDescr"));
		Assert.False(Active("Ship_UI_Building/Button_Build"));
		// Not enough gold for the rum maker (250): the build does nothing.
		GameRun.Do("click Button_Close", "click Rummaker", "click Button_Build");
		Assert.Null(Building(eBuilding.Rummaker));
		Assert.Equal(150, (int)Player.gold);
		// The church is a premium house: unlocking opens the shop instead of charging.
		GameRun.Do("click Button_Close", "click Church");
		Assert.Equal("Unlock", Text("Ship_UI_Building/Button_Build"));
		GameRun.Do("click Button_Build");
		Assert.True(Active("Windows/IAPShop"));
		Assert.Null(Building(eBuilding.Church));
		Assert.Equal(150, (int)Player.gold);

		// Level 3 is the last without upgrades.
		Building(eBuilding.Farm).b_level = 3;
		GameRun.Do("click Farm");
		Assert.False(Active("Ship_UI_Building/Button_Build"));
		Assert.Equal("", Text("Ship_UI_Building/bPrice"));
		// Demolishing asks first; no keeps the farm, yes removes it.
		GameRun.Do("click Button_Demolish");
		Assert.Equal("Demolish the Farm? This cannot be undone.", Text("MessageBoxWindow/Text"));
		GameRun.Do("click ButtonNo2");
		Assert.NotNull(Building(eBuilding.Farm));
		GameRun.Do("click Button_Demolish", "click ButtonYes2");
		Assert.Null(Building(eBuilding.Farm));
		GameRun.NoErrors();
	}

	[Fact]
	public void SkippingDaysRunsTheWeeklyProductionAndTheNewsFollowTheDate()
	{
		InPort();
		SailToOwnBase(0);
		int day = Player.day;
		GameRun.Do("click Button_Ship_UI_SkipDay");
		Assert.True(Active("Ship_UI_SkipDay/Button_Close"));
		// The skip button's message; the close button hides during the fade.
		GameObject.Find("Ship_UI_SkipDay").SendMessage("Skip", 31);
		Assert.False(Active("Ship_UI_SkipDay/Button_Close"));
		Assert.True(Active("Ship_UI_SkipDay"));
		GameRun.Do("wait 60");
		Assert.Equal(day + 31, Player.day);
		// Four whole weeks of the farm (2 cotton a week) since it was built on day 0.
		Assert.Equal(8, Player.GetWarehouseManifestInThisBase().hold.GetCount(eCargo.cotton));
		GameRun.Do("click Button_Window_News");
		Assert.StartsWith(Trl.Get("tEventNews" + Player.day % 5) + "          II 1768", Text("Window_News/text"));
		Assert.EndsWith("Merchants pay extra for Wood these days.", Text("Window_News/text"));

		// The news pages back a day at a time, never below day 0.
		Player.day = 1;
		GameRun.Do("click Button_PrevDay", "click Button_PrevDay");
		Assert.Equal(0, Player.day);
		Assert.StartsWith("Caribbean Gazette          I 1768", Text("Window_News/text"));
		GameRun.NoErrors();
	}

	[Fact]
	public void ALetterOfMarqueIsBoughtInATownAndGivenUpAsAFreelancer()
	{
		InPort();
		GameRun.Do("click Button_ChooseParty");
		int cost = (int)(2000 * (2 - Player.GetReputation(eParty.spain)));
		Assert.Contains("This nation's letter of marque costs " + cost + " coins.\nYou don't have enough gold.", Text("ChooseParty/text"));
		GameRun.Do("click Button_BuyLetter");
		Assert.Equal(eParty.freelancer, Player.homeParty);

		Player.gold = 3000;
		GameRun.Do("click Button_Close", "click Button_ChooseParty", "click Button_BuyLetter");
		Assert.Equal(eParty.spain, Player.homeParty);
		Assert.Equal(3000 - cost, (int)Player.gold);
		Assert.EndsWith("You already sail for a nation. Become a freelancer to buy another letter.", Text("ChooseParty/text"));
		Assert.False(Active("ChooseParty/Button_BuyLetter"));

		GameRun.Do("click Button_Close", "click Button_ChooseParty", "click Button_Freelancer");
		Assert.Equal(eParty.freelancer, Player.homeParty);
		// A Colombian town's letter costs 1000.
		GameRun.Do("click Button_Close", "click Button_Map", "click Location_104", "click Button_SetSailPivot", "wait 90", "click Button_ChooseParty");
		Assert.Contains("This nation's letter of marque costs 1000 coins.", Text("ChooseParty/text"));
		GameRun.NoErrors();
	}

	[Fact]
	public void APirateFlagIsOfferedOnceItsCaptainIsBeaten()
	{
		InPort();
		GameRun.Do("click Button_ChooseFlag");
		Assert.True(Active("Button_SetFlag_0"));
		Assert.DoesNotContain(Enumerable.Range(1, 23), i => Active("Button_SetFlag_" + i));

		// Owning base 0 means its captain (pirate1) is beaten.
		Player.maxBaseArea = 0;
		GameRun.Do("click Button_Close", "click Button_ChooseFlag", "click Button_SetFlag_1");
		Assert.Equal((int)eParty.pirate1, Player.GetMyFlag());
		Assert.Same(Party.GetFlagMaterial(eParty.pirate1), GameObject.Find("ChooseFlag/flag").GetComponent<Renderer>().material);
		GameRun.Do("click Button_SetFlag_0");
		Assert.Equal(0, Player.GetMyFlag());
		GameRun.NoErrors();
	}

	[Fact]
	public void SkillPointsAreExchangedForKitsAndGoldAtFallingRates()
	{
		InPort();
		Player.AddExperience(200);
		Assert.Equal(2, Player.GetSkillPoints());
		GameRun.Do("click Button_Window_UI_change_SP");
		int kits = Player.special.GetRepairKitCount(), rk = int.Parse(Text("Window_UI_change_SP/text_3")), rg = 900 + Player.hour % 7 * 100;
		Assert.Equal("" + rg, Text("Window_UI_change_SP/text_4"));
		GameRun.Do("click Button_ChangeForRK", "click Button_ChangeForGold");
		Assert.Equal(kits + rk, Player.special.GetRepairKitCount());
		Assert.Equal(10 + rg, (int)Player.gold);
		Assert.Equal("0", Text("Window_UI_change_SP/text_0"));
		Assert.Equal("" + (rk - 1), Text("Window_UI_change_SP/text_3"));
		Assert.Equal("" + (rg - 100), Text("Window_UI_change_SP/text_4"));
		// No point left: nothing changes.
		GameRun.Do("click Button_ChangeForGold");
		Assert.Equal(10 + rg, (int)Player.gold);
		GameRun.NoErrors();
	}

	[Fact]
	public void OverviewsListTheBasesAndThePirateCaptains()
	{
		InPort();
		SailToOwnBase(0);
		GameRun.Do("click Button_Window_Overview");
		Assert.Equal("Base\n\n\n* Los Monjes\nShips in towns\n_____________________________________________________________\nTotal:\n\nCrew pay per week: "
			+ Player.GetCrewPayment() + "\nHidden ports found: 0 / " + Map.hiddenTownsCount, Text("Window_Overview/text"));
		Assert.Equal("Ships\n\n\n1\n0\n\n1\n", Text("Window_Overview/text3"));
		Assert.Equal("Buildings\n\n\n3\n\n\n3\n", Text("Window_Overview/text4"));

		GameRun.Do("click Button_Close", "click Button_Pirates");
		Assert.Equal("Captain Blackwood - Dead", Text("Pirates/text_0"));
		Assert.Equal("One-Eyed Silva - Operates from: " + Map.GetLocationName(1), Text("Pirates/text_1"));
		GameRun.NoErrors();
	}

	[Fact]
	public void ABaseTradesOnlyOnceItHasAShopBuilding()
	{
		InPort();
		GameRun.Do("click Button_Ship_UI_Shop", "click Ship_UI_Shop BuyCargo 0", "click Slider_quantity SetVal 1.0", "click Button_ProceedBuy", "click Button_Close");
		Assert.Equal(10, Player.manifest[0].hold.GetCount(eCargo.ball));
		SailToOwnBase(200);
		GameRun.Do("click Button_Ship_UI_Shop");
		Assert.True(Active("Ship_UI_Shop/noShopText"));
		GameRun.Do("click Ship_UI_Shop SellCargo 0");
		Assert.False(Active("Ship_UI_Shop/helper"));

		GameRun.Do("click Button_Close", "click Button_Ship_UI_Buildings", "click Shop", "click Button_Build", "click Button_Close", "click Button_Ship_UI_Shop");
		Assert.Equal(0, (int)Player.gold);
		Assert.False(Active("Ship_UI_Shop/noShopText"));
		GameRun.Do("click Ship_UI_Shop SellCargo 0", "click Slider_quantity SetVal 1.0", "click Button_ProceedSell");
		Assert.Equal(10, (int)Player.gold);
		Assert.Equal(0, Player.manifest[0].hold.GetCount(eCargo.ball));
		GameRun.Do("click Button_NextManifest");
		Assert.Equal("Warehouse", Text("Ship_UI_Shop/shipName"));
		Assert.Equal("0/2000", Text("Ship_UI_Shop/weightText"));
		GameRun.NoErrors();
	}
}

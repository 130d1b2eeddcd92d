/*
 * Exercises the main-menu and in-game menus by typed clicks and keys: the daily dice reward and
 * its hold rules, shop offers and restores of bought items, the reward-video offer, the cloud-save
 * interface on the game's save string, time speed and pause, settings, and rebindable keys. Dice
 * and Face read the live DiceGame object, so asserts see the dice as the scene holds them. Several
 * tests read the stored save or PlayerPrefs directly, then Restart on the same file to show that a
 * value was saved and not only shown. The key tests reset custom shortcuts in a finally block, so
 * the defaults come back even when an assert throws.
 */
using System;
using System.Linq;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using Xunit;
using static GameRun;

// Jobs 33-37 and 42-44: the daily dice, the poker button, the restore of bought items, the reward video,
// the cloud save hooks, game speed and pause, settings, keyboard shortcuts.
public class MenusTests
{
	static DiceGame Dice()
	{
		return (DiceGame)UnityEngine.Object.FindObjectOfType(typeof(DiceGame));
	}

	static int Face(int i)
	{
		return Dice().dice[i].Result();
	}

	[Fact]
	public void DailyDiceRewardIsClaimedInPort()
	{
		NewGameInPort();
		GameRun.Do("click Button_Exit", "wait 60");
		// Read before the throw, so the later gold check adds only the reward to what the save
		// held.
		int gold = PlayerGoldFromSave();

		GameRun.Do("click Button_Throw", "wait 90");
		Assert.Equal(Trl.Get("tRewardStage2"), Text("DiceGame/text"));
		GameRun.Do("click Button_Throw2", "wait 90", "click Button_Claim");
		int sum = Face(0) + Face(1);
		// Indexed by the sum of two dice, 2 to 12, so entries 0 and 1 are never read. Sums 2, 3
		// and 12 pay items instead of coins, so their entries are 0: a 7 gives 100 coins, while a
		// 2 gives two repair kits and no gold.
		int[] coins = { 0, 0, 0, 0, 250, 250, 100, 100, 150, 150, 200, 300, 0 };
		string won = sum == 2 ? Trl.Get("tTwoRepairKits") : sum == 3 ? Trl.Get("tOneRepairKit") : sum == 12 ? Trl.Get("tOneSkillPoint") : coins[sum] + " " + Trl.Get("tcoins");
		Assert.Equal(Trl.Get("tRewardReceived") + " " + won, Text("DiceGame/text"));
		// The won gold waits in PlayerPrefs until the next Play adds it to the player and sets it
		// back to 0.
		Assert.Equal(coins[sum], PlayerPrefs.GetInt("DailyRewardGold"));

		GameRun.Do("click Button_Play", "wait 60");
		Assert.Equal(gold + coins[sum], (int)Player.gold);
		Assert.Equal(sum == 2 ? 2 : sum == 3 ? 1 : 0, Player.special.GetRepairKitCount());
		Assert.Equal(0, PlayerPrefs.GetInt("DailyRewardGold"));
		GameRun.NoErrors();

		// Once a real day: no dice again until the date of the last throw has changed.
		GameRun.Do("click Button_Exit", "wait 60");
		Assert.Null(GameObject.Find("Button_Throw"));
		// An old date for the last throw lets the dice show again after a restart.
		PlayerPrefs.SetString("DailyRewardDate", "2000-01-01");
		GameRun.Restart();
		Assert.NotNull(GameObject.Find("Button_Throw"));
	}

	// The gold of the stored save (its second field), which Play loads.
	static int PlayerGoldFromSave()
	{
		// Save fields are separated by ';'; this throws if there is no second field or it isn't a
		// number.
		return int.Parse(ObscuredPrefs.GetString("SaveGame").Split(';')[1]);
	}

	[Fact]
	public void HeldDiceKeepTheirFacesAndAllHeldGoesStraightToClaim()
	{
		GameRun.NewUser();
		// Holding both dice after the first throw leaves nothing to throw again, so only Claim is
		// offered.
		GameRun.Do("click Button_Throw", "wait 90", "click Button_Dice_0", "click Button_Dice_1");
		Assert.Equal(Trl.Get("tClaimRewardInfo"), Text("DiceGame/text"));
		Assert.False(Dice().buttonThrow2.activeSelf);
		Assert.True(Dice().buttonClaim.activeSelf);

		GameRun.Do("click Button_Dice_1");
		Assert.Equal(Trl.Get("tRewardStage2"), Text("DiceGame/text"));
		Assert.True(Dice().buttonThrow2.activeSelf);
		int held = Face(0);
		GameRun.Do("click Button_Throw2", "wait 90");
		// A held die is hidden during the second throw and keeps its face; only the released die
		// is thrown again.
		Assert.False(Dice().dice[0].gameObject.activeSelf);
		Assert.Equal(held, Face(0));
		Assert.InRange(Face(1), 1, 6);

		// After the second throw the dice can no longer be held or released.
		GameRun.Do("click Button_Dice_0");
		Assert.Equal(Trl.Get("tClaimRewardInfo"), Text("DiceGame/text"));
		Assert.True(Dice().buttonClaim.activeSelf);
		GameRun.NoErrors();
	}

	[Fact]
	public void PokerButtonShowsOnlyInTownWithItsUpgrade()
	{
		NewGameInPort();
		Renderer poker = (Renderer)GameObject.Find("DicePokerButton").GetComponent(typeof(Renderer));
		// In port without upgrade 18, the button stays hidden.
		Assert.False(poker.enabled);

		GameRun.NewUser();
		GameRun.Do("click Button_Play", "wait 60");
		// The upgrade is granted at the first mission's area, which is not a town, so the button
		// is still hidden there.
		Player.upgrade.Add(18);
		GameRun.Do("wait 60");
		poker = (Renderer)GameObject.Find("DicePokerButton").GetComponent(typeof(Renderer));
		Assert.False(poker.enabled);
		// Hidden, it takes no click (a click would find no receiver).
		GameRun.Do("click DicePokerButton", "click Button_Map", "click Location_101", "click Button_SetSailPivot", "wait 90");
		poker = (Renderer)GameObject.Find("DicePokerButton").GetComponent(typeof(Renderer));
		Assert.True(poker.enabled);
		Assert.True(((BoxCollider)poker.GetComponent(typeof(BoxCollider))).enabled);
		GameRun.NoErrors();
	}

	[Fact]
	public void ItemsBoughtOnTheAccountAreRestoredInPort()
	{
		GameRun.NewUser();
		GameRun.Do("click Button_Play", "wait 60");
		// The account's bought items, as the cloud sign-in would hand them over; an unknown sku is skipped.
		CloudSave_UserSession.add_sku_items = "sku_pirates_skill_point_2;sku_pirates_premium_towns;sku_pirates_nothing";
		GameRun.Do("click Button_Map", "click Location_101", "click Button_SetSailPivot", "wait 90", "wait 120");
		// The skill-point sku adds 2 points and the premium-towns sku sets its flag; the unknown
		// sku changes nothing and logs no error.
		Assert.Equal(2, (int)Player.skillPoints);
		Assert.True(Player.special.HasPremiumTowns());
		Assert.Equal("", CloudSave_UserSession.add_sku_items);
		Assert.StartsWith(Trl.Get("tInfoRestoredSkuItemsFromCloud") + "\n" + Trl.Get("tName_sku_pirates_skill_point_2") + "\n" + Trl.Get("tName_sku_pirates_premium_towns"),
			Text("MessageBoxWindow/Text"));
		GameRun.NoErrors();

		// After a restart the items are still held, so they went into the save.
		GameRun.Restart();
		GameRun.Do("click Button_Play", "wait 60");
		Assert.Equal(2, (int)Player.skillPoints);
		Assert.True(Player.special.HasPremiumTowns());
	}

	[Fact]
	public void ShopOffersFollowMapsAndPremiumFlags()
	{
		GameRun.NewUser();
		GameRun.Do("click Button_Play", "wait 60");
		GameIAPShop_Callbacks shop = (GameIAPShop_Callbacks)UnityEngine.Object.FindObjectOfType(typeof(GameIAPShop_Callbacks));
		// Map 1 is sold for gold, map 2 isn't offered until map 1 is owned, and premium towns is a
		// real-money item.
		Assert.Equal(IAPItemType.GoldPrice, shop.FindIAPShopItemFromSku("sku_pirates_map_1").type);
		Assert.Null(shop.FindIAPShopItemFromSku("sku_pirates_map_2"));
		Assert.Equal(IAPItemType.InAppPurchase, shop.FindIAPShopItemFromSku("sku_pirates_premium_towns").type);

		// Owning a sku from outside the shop moves the offers on: map 2 appears, and premium towns
		// disappears once held.
		shop.AddSkuFromOtherSource("sku_pirates_map_1");
		Assert.Equal(1, Player.maxMap);
		Assert.NotNull(shop.FindIAPShopItemFromSku("sku_pirates_map_2"));
		shop.AddSkuFromOtherSource("sku_pirates_premium_towns");
		Assert.Null(shop.FindIAPShopItemFromSku("sku_pirates_premium_towns"));
		GameRun.NoErrors();
	}

	[Fact]
	public void ShopWindowSellsForGoldAndRealMoneyIsNotPaid()
	{
		NewGameInPort();
		// One gold below the 300 price, so the buy is refused and nothing changes.
		Player.gold = 299;
		GameRun.Do("click Button_IAPShop");
		Assert.Equal(Trl.Get("tName_sku_pirates_map_1"), Text("IAPShop/Item_0/Name"));
		Assert.Equal("300 " + Trl.Get("tGold"), Text("IAPShop/Item_0/Price"));
		GameRun.Do("click Item_0/Button_Buy");
		Assert.Equal("You don't have enough gold.", Text("IAPShop/Info"));
		Assert.Equal(299, (int)Player.gold);
		Assert.Equal(0, Player.maxMap);

		Player.gold = 1000;
		// 1000 - 300 = 700, and slot 0 now offers the next map.
		GameRun.Do("click Item_0/Button_Buy");
		Assert.Equal(700, (int)Player.gold);
		Assert.Equal(1, Player.maxMap);
		Assert.Equal(Trl.Get("tName_sku_pirates_map_2"), Text("IAPShop/Item_0/Name"));

		// Real-money items go to the billing, which is not paid; typed lines reach none of its callbacks.
		Assert.Equal("0.99$", Text("IAPShop/Item_1/Price"));
		GameRun.Do("click Item_1/Button_Buy");
		Assert.StartsWith("Not paid", Text("IAPShop/Info"));
		// Lines typed at the callback object have no effect, so neither the premium flag nor the
		// 1000 gold arrive.
		GameRun.Do("click GameIAPShop_Callbacks AddSkuFromOtherSource sku_pirates_premium_towns", "click GameIAPShop_Callbacks OnAddGoldReward 1000");
		Assert.False(Player.special.HasPremiumTowns());
		Assert.Equal(700, (int)Player.gold);
		GameRun.NoErrors();

		// Gold and map both survive a restart, so the gold purchase was saved.
		GameRun.Restart();
		GameRun.Do("click Button_Play", "wait 60");
		Assert.Equal(700, (int)Player.gold);
		Assert.Equal(1, Player.maxMap);
	}

	[Fact]
	public void RewardVideoIsNotOfferedWithoutAnAdAndYesGivesNothing()
	{
		GameRun.NewUser();
		GameRun.Do("click Button_Play", "wait 60");
		// With no ad available the offer button isn't shown, so the handler is called directly.
		Assert.Null(Program.Find("Button_RewardForViewAds"));
		int gold = Player.gold;
		GameRun.Do("click Mission_UI OnClickRewardForViewAds");
		// The message names a reward of 100, but Yes leaves the gold unchanged and closes the box.
		Assert.Equal(string.Format(Trl.Get("tMessageRewardForViewAds_video"), 100), Text("MessageBoxWindow/Text"));
		GameRun.Do("click ButtonYes", "wait 60");
		Assert.Equal(gold, (int)Player.gold);
		Assert.Null(Program.Find("MessageBoxWindow"));
		GameRun.NoErrors();
	}

	[Fact]
	public void CloudSaveExportsComparesAndImportsTheGame()
	{
		NewGameInPort();
		GameRun.Do("click Button_Exit", "wait 60");
		CloudSave_Game cloud = (CloudSave_Game)UnityEngine.Object.FindObjectOfType(typeof(CloudSave_Game));
		string mine = cloud.ExportGameSave();
		// Save fields split on ';': field 1 is gold and field 3 is the day, as the import check
		// below shows.
		string[] f = mine.Split(';');
		// The preview has five lines: day, field 4, gold, field 6 plus one but never below 0, and
		// field 9. For field 6 = -3 that line is 0; for 4 it is 5.
		Assert.Equal(f[3] + "\n" + f[4] + "\n" + f[1] + "\n" + Math.Max(0, int.Parse(f[6]) + 1) + "\n" + f[9], cloud.GetSavePreview(mine));

		// A later save of the same character wins, an empty one loses, another character's is a conflict.
		string later = string.Join(";", f.Select((w, i) => i == 3 ? (int.Parse(w) + 1).ToString() : w));
		// Setting field 13 to another value gives a conflict even though the day is also later, so
		// that field outranks the day.
		string other = string.Join(";", f.Select((w, i) => i == 13 ? "Other#!123" : i == 3 ? (int.Parse(w) + 1).ToString() : w));
		Assert.Equal(CloudSave_GameInterface.CompareSaveResult.SecondBigger, cloud.CompareSave(mine, later));
		// A blank string counts as smaller than any real save.
		Assert.Equal(CloudSave_GameInterface.CompareSaveResult.FirstBigger, cloud.CompareSave(mine, " "));
		Assert.Equal(CloudSave_GameInterface.CompareSaveResult.TwoDifferentCharacters, cloud.CompareSave(mine, other));
		Assert.True(cloud.ShowCloudSavesConflictMessageBox());
		Assert.True(GameObject.Find("MUI_Camera").transform.Find("CloudConflictMessage").gameObject.activeSelf);

		cloud.ImportGameSave(later);
		// Import writes the save but leaves the game unloaded; Play then loads the imported day.
		Assert.False(Player.initialized);
		GameRun.Do("click Button_Play", "wait 60");
		Assert.Equal(int.Parse(f[3]) + 1, Player.day);
		Assert.Equal(101, Player.area);
		GameRun.NoErrors();
	}

	[Fact]
	public void SpeedButtonCyclesAndThePauseKeyPauses()
	{
		GameRun.NewUser();
		GameRun.Do("click Button_Play", "wait 60", "click TimeManager");
		// One click from normal speed gives a time scale of 2.5, shown as x3; the next click
		// pauses.
		Assert.Equal(2.5f, Time.timeScale);
		Assert.Equal(string.Format(Trl.Get("tTimeX"), 3), Text("Message/text"));
		GameRun.Do("click TimeManager");
		Assert.Equal(0f, Time.timeScale);
		Assert.Equal(Trl.Get("tTimePaused"), Text("Message/text"));
		// P pauses from any speed and resumes at 1, not at the speed held before the pause.
		GameRun.Do("click TimeManager", "key P");
		Assert.Equal(0f, Time.timeScale);
		GameRun.Do("key P");
		Assert.Equal(1f, Time.timeScale);
		GameRun.Do("click TimeManager", "key P");
		Assert.Equal(0f, Time.timeScale);
		GameRun.Do("key P");

		// The settings window pauses the game while it is open.
		GameRun.Do("click Button_Settings");
		// Opening settings sets the time scale to 0, and closing puts back 1.
		Assert.Equal(0f, Time.timeScale);
		GameRun.Do("click Button_CloseSettings");
		Assert.Equal(1f, Time.timeScale);

		// In port there is no speed button and the pause key does nothing.
		GameRun.Do("click Button_Map", "click Location_101", "click Button_SetSailPivot", "wait 90", "key P");
		// In port the speed object doesn't exist, and P leaves the scale at 1.
		Assert.Null(GameObject.Find("TimeManager"));
		Assert.Equal(1f, Time.timeScale);
		GameRun.NoErrors();
	}

	[Fact]
	public void SettingsAreKeptAndAppliedInGame()
	{
		GameRun.NewUser();
		// SetVal hands each slider a value from 0 to 1; 0.5 on the resolution slider ends as
		// 960x540 after the restart.
		GameRun.Do("click Button_Settings", "click Slider_quality SetVal 0.1", "click Slider_slResolution SetVal 0.5",
			"click Slider_Music SetVal 0.7", "click Button_CloseSettings", "wait 60");
		AudioSource music = (AudioSource)GameObject.Find("MusicManager").GetComponent(typeof(AudioSource));
		Assert.True(music.isPlaying);
		Assert.Equal(0.7f, music.volume);
		GameRun.Do("click Button_Settings", "click Check_Music", "click Button_CloseSettings");
		Assert.False(music.isPlaying);

		GameRun.Restart();
		GameRun.Do("click Button_Play", "wait 60");
		// Quality 0.1, kept across the restart, turns the sea renderer off.
		Assert.False(GameObject.Find("sea").renderer.enabled);
		Assert.Equal(0.1f, Quality.quality);
		Assert.Equal("960x540", ChangeResolution.GetResolutionText());
		Assert.Equal(960, ChangeResolution.instance.cam.targetTexture.width);
		Assert.False(((AudioSource)GameObject.Find("MusicManager").GetComponent(typeof(AudioSource))).isPlaying);

		// Raising quality to 0.9 turns the sea and its waves back on, and a second click on the
		// check box restarts the music.
		GameRun.Do("click Button_Settings", "click Slider_quality SetVal 0.9", "click Check_Music", "click Button_CloseSettings", "wait 60");
		Assert.True(GameObject.Find("sea").renderer.enabled);
		Assert.True(Quality.WaterWaves());
		Assert.True(((AudioSource)GameObject.Find("MusicManager").GetComponent(typeof(AudioSource))).isPlaying);
		GameRun.NoErrors();
	}

	[Fact]
	public void F1AtSeaOpensTheKeyWindowAndItsCloseReturnsToTheGame()
	{
		GameRun.NewUser();
		GameRun.Do("click Button_Play", "wait 60", "key F1");
		Assert.False(IngameUI.IsVisible());
		GameRun.Do("click Button_CloseToIngame");
		Assert.True(IngameUI.IsVisible());
		GameRun.Do("click Button_Settings", "click Button_Keyboard");
		Assert.NotNull(GameObject.Find("Button_CloseToSettings"));
		GameRun.NoErrors();
	}

	[Fact]
	public void AReboundPauseKeyIsSavedAndUsedInGame()
	{
		try
		{
			GameRun.NewUser();
			GameRun.Do("click Button_Settings", "click Button_Keyboard");
			// Each shortcut has a line object named by its index in GetCustomShortcutKeys, so the
			// pause line is found by its position.
			string pause = "Line(Clone)#" + Array.FindIndex(KeyboardShortcuts.GetCustomShortcutKeys(), k => k.shortcut == KbdShortcut.Pause);
			Assert.Equal("P  -  " + Trl.Get("tKbdShortcut_Pause"), Text(pause));
			// A double click arms the line, and the next key becomes its binding.
			GameRun.Do("dblclick " + pause, "key K");
			Assert.Equal("K  -  " + Trl.Get("tKbdShortcut_Pause"), Text(pause));
			GameRun.Do("click Button_CloseToSettings", "click Button_CloseSettings");
			Assert.Equal((int)KeyCode.K, PlayerPrefs.GetInt("KbdShortcut_Pause"));

			GameRun.Do("click Button_Play", "wait 60", "key P");
			Assert.Equal(1f, Time.timeScale);
			GameRun.Do("key K");
			Assert.Equal(0f, Time.timeScale);
			GameRun.NoErrors();
		}
		finally
		{
			// Runs even when an assert throws, bringing back the default keys.
			KeyboardShortcuts.ResetCustomShortcuts();
		}
	}

	[Fact]
	public void AKeyLineArmsOnlyOnADoubleClickAndResetRestoresTheDefaults()
	{
		try
		{
			GameRun.NewUser();
			GameRun.Do("click Button_Settings", "click Button_Keyboard");
			string line = "Line(Clone)#0";
			// Two single clicks don't arm the line, so X is ignored.
			GameRun.Do("click " + line, "click " + line, "key X");
			Assert.Equal("F1  -  " + Trl.Get("tKbdShortcut_KeyboardHelp"), Text(line));
			GameRun.Do("dblclick " + line);
			Assert.Equal(Trl.Get("tKeyboardEditingKey") + "  -  " + Trl.Get("tKbdShortcut_KeyboardHelp"), Text(line));
			// A single click on an armed line disarms it, and its key stays F1.
			GameRun.Do("click " + line, "key X");
			Assert.Equal("F1  -  " + Trl.Get("tKbdShortcut_KeyboardHelp"), Text(line));
			GameRun.Do("dblclick " + line, "key X");
			Assert.Equal("X  -  " + Trl.Get("tKbdShortcut_KeyboardHelp"), Text(line));
			// The reset button puts the default F1 back on the line.
			GameRun.Do("click Button_ResetKeys");
			Assert.Equal("F1  -  " + Trl.Get("tKbdShortcut_KeyboardHelp"), Text(line));
			GameRun.NoErrors();
		}
		finally
		{
			KeyboardShortcuts.ResetCustomShortcuts();
		}
	}
}

/*
 * Defines the in-game shop catalogue and applies what each purchase grants. FillShopItems builds
 * the item list for the player's current state. Each entry pairs a sku string with a price, an
 * icon, a number and an ItemCallback that wraps one of the Purchase methods. FillAllIAPShopItems
 * builds a plainer sku-and-price list. When a purchase completes, OnPurchasedItem runs the item's
 * callback, which reads item.customValInt1 and changes Player state, then saves.
 * FindIAPShopItemFromSku and AddSkuFromOtherSource rebuild the list on every call, so a lookup
 * reflects the player's state at that moment and hides much of the catalogue in multiplayer.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

using Boo.Lang.Runtime;
[System.Serializable]
public class GameIAPShop_Callbacks : MonoBehaviour
{
	/// <summary>
	/// Icon materials are public fields of a MonoBehaviour, so they are normally assigned in the
	/// Unity inspector. FillShopItems hands them to items by reference, and an unassigned one
	/// reaches the item as null. Some are shared: iconMap goes on map items and on premium towns,
	/// iconBuildings on premium houses and the base fort, iconGift on both big packs.
	/// </summary>
	public Material iconGold;

	public Material iconShip;

	public Material iconMap;

	public Material iconLetter;

	public Material iconSkillPoint;

	public Material iconRepair;

	public Material iconBuildings;

	public Material iconRemoveAds;

	public Material iconGift;

	public Material iconCustomization;

	/// <summary>
	/// Adapts a typed Action&lt;IAPShopItem&gt; to Boo's ICallable, which is the form IAPShopItem
	/// stores as purchaseItemCallback. Each shop entry gets its own wrapper around a method of this
	/// instance, so the grant runs on the component that built the list.
	/// </summary>
	private class ItemCallback : Boo.Lang.ICallable
	{
		private readonly Action<IAPShopItem> action;

		public ItemCallback(Action<IAPShopItem> action)
		{
			this.action = action;
		}

		/// <summary>
		/// Expects args[0] to be the purchased item, as OnPurchasedItem passes it. An empty array
		/// throws IndexOutOfRangeException. A non-IAPShopItem first element throws
		/// InvalidCastException before the action runs.
		/// </summary>
		public object Call(object[] args)
		{
			action((IAPShopItem)args[0]);
			// The wrapped actions return nothing, so the ICallable result is always null.
			return null;
		}
	}

	/// <summary>
	/// Grants a bundle chosen by customValInt1, which FillShopItems sets to 1 for big_pack_1 and 2
	/// for big_pack_2. Pack 1 gives 8 repair kits, 3 skill points and 1000 gold; pack 2 gives 15, 6
	/// and 3000. Both unlock premium towns. Any other value grants nothing and raises no error.
	/// </summary>
	public virtual void PurchaseGiftPack(IAPShopItem item)
	{
		if (item.customValInt1 == 1)
		{
			Player.special.AddRepairKit(8);
			Player.AddSkillPoints(3);
			Player.AddGold(1000);
			Player.special.SetPremiumTowns();
		}
		if (item.customValInt1 == 2)
		{
			Player.special.AddRepairKit(15);
			Player.AddSkillPoints(6);
			Player.AddGold(3000);
			Player.special.SetPremiumTowns();
		}
	}

	/// <summary>
	/// The gold amount is the item's number, e.g. 2500 for the gold_2500 entry in FillShopItems,
	/// added as-is with no cap or check.
	/// </summary>
	public virtual void PurchaseGold(IAPShopItem item)
	{
		int gold = item.customValInt1;
		Player.AddGold(gold);
	}

	/// <summary>
	/// customValInt1 is a ship id, e.g. 681 for ship_681. The lookup must return something and its
	/// id must equal the requested one. A missing or mismatched ship is logged to both the dev
	/// console and the Unity error log and nothing is granted; the purchase is not rolled back
	/// here.
	/// </summary>
	public virtual void PurchaseShip(IAPShopItem item)
	{
		int shipId = item.customValInt1;
		if (!ShipData.Get(shipId) || ShipData.Get(shipId).id != shipId)
		{
			DevConsole.Log((("IAP: Not found ship " + shipId) + " bought as ") + item.sku);
			Debug.LogError((("IAP: Not found ship " + shipId) + " bought as ") + item.sku);
		}
		else
		{
			Player.CreateBoughtShip(shipId);
		}
	}

	/// <summary>
	/// Adds customValInt1 kits, e.g. 6 or 9 from the repair kit entries.
	/// </summary>
	public virtual void PurchaseRepairKit(IAPShopItem item)
	{
		Player.special.AddRepairKit(item.customValInt1);
	}

	/// <summary>
	/// Only ever raises maxMap. FillShopItems offers just the map after the current maximum, so
	/// normally the value goes up by one. A lower value is ignored, e.g. maxMap 5 with an item
	/// carrying 3 stays 5.
	/// </summary>
	public virtual void PurchaseMap(IAPShopItem item)
	{
		int map = item.customValInt1;
		if (Player.maxMap < map)
		{
			Player.maxMap = map;
		}
	}

	/// <summary>
	/// The number is cast straight to eParty, so the values passed in FillShopItems (1 to 13) must
	/// line up with the enum's underlying values for the intended party's reputation to be cleared.
	/// </summary>
	public virtual void PurchaseParole(IAPShopItem item)
	{
		int party = item.customValInt1;
		Player.ClearReputation((eParty)party);
	}

	public virtual void PurchaseSkillPoint(IAPShopItem item)
	{
		Player.AddSkillPoints(item.customValInt1);
	}

	/// <summary>
	/// Entry point once a purchase is confirmed. The item's callback applies the grant, and in a
	/// multiplayer session or game the player state is then synced through
	/// AfterTransationInMultiplayerShop. The save runs last and runs even when the item has no
	/// callback, so a sku without a grant still triggers a save.
	/// </summary>
	public virtual void OnPurchasedItem(IAPShopItem item)
	{
		DevConsole.Log(("IAP: callback OnPurchasedItem " + item.sku));
		if (item.purchaseItemCallback != null)
		{
			item.purchaseItemCallback.Call(new object[]{item});
			if (MultiplayerSession.instance || MultiplayerGame.instance)
			{
				Player.AfterTransationInMultiplayerShop();
			}
		}
		Player.SaveAfterBoughtPaidSku();
	}

	/// <summary>
	/// Adds a gold reward given outside the item list and saves straight away. No multiplayer sync
	/// step runs here, unlike OnPurchasedItem.
	/// </summary>
	public virtual void OnAddGoldReward(int val)
	{
		DevConsole.Log(("IAP: callback OnAddGoldReward " + val));
		Player.AddGold(val);
		Player.SaveAfterBoughtPaidSku();
	}

	/// <summary>
	/// Dispatches on the sku string rather than on customValInt1, comparing with ordinal,
	/// case-sensitive equality, and checking in this order. all_maps sets maxMap to exactly 7,
	/// overwriting whatever value it held. A sku that matches none of the six grants nothing.
	/// </summary>
	public virtual void PurchaseNonConsumable(IAPShopItem item)
	{
		if (item.sku == sku_pirates_all_maps)
		{
			Player.maxMap = 7;
		}
		else
		{
			if (item.sku == sku_pirates_premium_towns)
			{
				Player.special.SetPremiumTowns();
			}
			else
			{
				if (item.sku == sku_pirates_premium_houses)
				{
					Player.special.SetPremiumHouses();
				}
				else
				{
					if (item.sku == sku_pirates_base_fort)
					{
						Player.special.SetBaseFort();
					}
					else
					{
						if (item.sku == sku_pirates_remove_ads)
						{
							Player.special.SetRemovedAds();
						}
						else
						{
							if (item.sku == sku_pirates_premium_customization)
							{
								Player.special.SetPremiumCustomization();
							}
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// C# runs static field initializers in declaration order. system_prefix must stay above
	/// prefix, and prefix above the sale, ship and sku fields built from it, or they would be
	/// concatenated from a value not yet set.
	/// </summary>
	[System.NonSerialized]
	public static string system_prefix = string.Empty;

	/// <summary>
	/// Every sku string below is prefix joined with a fixed suffix through Boo's runtime addition,
	/// so a change to system_prefix or prefix changes every sku at once.
	/// </summary>
	[System.NonSerialized]
	public static string prefix = RuntimeServices.op_Addition(system_prefix, "sku_pirates_");

	[System.NonSerialized]
	public static string prefix_sale = RuntimeServices.op_Addition(prefix, "sale_");

	[System.NonSerialized]
	public static string prefix_ship = RuntimeServices.op_Addition(prefix, "ship_");

	/// <summary>
	/// The sku fields are public static and not readonly, so any code can reassign them.
	/// PurchaseNonConsumable compares against their current values when it runs.
	/// </summary>
	[System.NonSerialized]
	public static string sku_pirates_gold_500 = RuntimeServices.op_Addition(prefix, "gold_500");

	[System.NonSerialized]
	public static string sku_pirates_gold_1000 = RuntimeServices.op_Addition(prefix, "gold_1000");

	[System.NonSerialized]
	public static string sku_pirates_gold_2500 = RuntimeServices.op_Addition(prefix, "gold_2500");

	[System.NonSerialized]
	public static string sku_pirates_gold_4000 = RuntimeServices.op_Addition(prefix, "gold_4000");

	[System.NonSerialized]
	public static string sku_pirates_gold_20k = RuntimeServices.op_Addition(prefix, "gold_20k");

	[System.NonSerialized]
	public static string sku_pirates_skill_point_2 = RuntimeServices.op_Addition(prefix, "skill_point_2");

	[System.NonSerialized]
	public static string sku_pirates_skill_point_5 = RuntimeServices.op_Addition(prefix, "skill_point_5");

	[System.NonSerialized]
	public static string sku_pirates_skill_point_9 = RuntimeServices.op_Addition(prefix, "skill_point_9");

	[System.NonSerialized]
	public static string sku_pirates_ship_281 = RuntimeServices.op_Addition(prefix, "ship_281");

	[System.NonSerialized]
	public static string sku_pirates_ship_481 = RuntimeServices.op_Addition(prefix, "ship_481");

	[System.NonSerialized]
	public static string sku_pirates_ship_681 = RuntimeServices.op_Addition(prefix, "ship_681");

	[System.NonSerialized]
	public static string sku_pirates_ship_781 = RuntimeServices.op_Addition(prefix, "ship_781");

	[System.NonSerialized]
	public static string sku_pirates_ship_882 = RuntimeServices.op_Addition(prefix, "ship_882");

	[System.NonSerialized]
	public static string sku_pirates_ship_981 = RuntimeServices.op_Addition(prefix, "ship_981");

	[System.NonSerialized]
	public static string sku_pirates_ship_1181 = RuntimeServices.op_Addition(prefix, "ship_1181");

	[System.NonSerialized]
	public static string sku_pirates_ship_1281 = RuntimeServices.op_Addition(prefix, "ship_1281");

	[System.NonSerialized]
	public static string sku_pirates_ship_1282 = RuntimeServices.op_Addition(prefix, "ship_1282");

	[System.NonSerialized]
	public static string sku_pirates_ship_1283 = RuntimeServices.op_Addition(prefix, "ship_1283");

	[System.NonSerialized]
	public static string sku_pirates_ship_1701 = RuntimeServices.op_Addition(prefix, "ship_1701");

	[System.NonSerialized]
	public static string sku_pirates_ship_1981 = RuntimeServices.op_Addition(prefix, "ship_1981");

	[System.NonSerialized]
	public static string sku_pirates_ship_2181 = RuntimeServices.op_Addition(prefix, "ship_2181");

	[System.NonSerialized]
	public static string sku_pirates_repair_kit_3 = RuntimeServices.op_Addition(prefix, "repair_kit_3");

	[System.NonSerialized]
	public static string sku_pirates_repair_kit_6 = RuntimeServices.op_Addition(prefix, "repair_kit_6");

	[System.NonSerialized]
	public static string sku_pirates_repair_kit_9 = RuntimeServices.op_Addition(prefix, "repair_kit_9");

	[System.NonSerialized]
	public static string sku_pirates_big_pack_1 = RuntimeServices.op_Addition(prefix, "big_pack_1");

	[System.NonSerialized]
	public static string sku_pirates_big_pack_2 = RuntimeServices.op_Addition(prefix, "big_pack_2");

	[System.NonSerialized]
	public static string sku_pirates_all_maps = RuntimeServices.op_Addition(prefix, "all_maps");

	[System.NonSerialized]
	public static string sku_pirates_base_fort = RuntimeServices.op_Addition(prefix, "base_fort");

	[System.NonSerialized]
	public static string sku_pirates_premium_customization = RuntimeServices.op_Addition(prefix, "premium_customization");

	[System.NonSerialized]
	public static string sku_pirates_premium_towns = RuntimeServices.op_Addition(prefix, "premium_towns");

	[System.NonSerialized]
	public static string sku_pirates_premium_houses = RuntimeServices.op_Addition(prefix, "premium_houses");

	[System.NonSerialized]
	public static string sku_pirates_remove_ads = RuntimeServices.op_Addition(prefix, "remove_ads");

	/// <summary>
	/// Twelve map skus exist, and FillShopItems offers map_N when maxMap equals N-1.
	/// </summary>
	[System.NonSerialized]
	public static string sku_pirates_map_1 = RuntimeServices.op_Addition(prefix, "map_1");

	[System.NonSerialized]
	public static string sku_pirates_map_2 = RuntimeServices.op_Addition(prefix, "map_2");

	[System.NonSerialized]
	public static string sku_pirates_map_3 = RuntimeServices.op_Addition(prefix, "map_3");

	[System.NonSerialized]
	public static string sku_pirates_map_4 = RuntimeServices.op_Addition(prefix, "map_4");

	[System.NonSerialized]
	public static string sku_pirates_map_5 = RuntimeServices.op_Addition(prefix, "map_5");

	[System.NonSerialized]
	public static string sku_pirates_map_6 = RuntimeServices.op_Addition(prefix, "map_6");

	[System.NonSerialized]
	public static string sku_pirates_map_7 = RuntimeServices.op_Addition(prefix, "map_7");

	[System.NonSerialized]
	public static string sku_pirates_map_8 = RuntimeServices.op_Addition(prefix, "map_8");

	[System.NonSerialized]
	public static string sku_pirates_map_9 = RuntimeServices.op_Addition(prefix, "map_9");

	[System.NonSerialized]
	public static string sku_pirates_map_10 = RuntimeServices.op_Addition(prefix, "map_10");

	[System.NonSerialized]
	public static string sku_pirates_map_11 = RuntimeServices.op_Addition(prefix, "map_11");

	[System.NonSerialized]
	public static string sku_pirates_map_12 = RuntimeServices.op_Addition(prefix, "map_12");

	/// <summary>
	/// Thirteen parole skus, one per party checked in FillShopItems, where each carries the number
	/// that PurchaseParole casts to eParty.
	/// </summary>
	[System.NonSerialized]
	public static string sku_pirates_parole_1 = RuntimeServices.op_Addition(prefix, "parole_1");

	[System.NonSerialized]
	public static string sku_pirates_parole_2 = RuntimeServices.op_Addition(prefix, "parole_2");

	[System.NonSerialized]
	public static string sku_pirates_parole_3 = RuntimeServices.op_Addition(prefix, "parole_3");

	[System.NonSerialized]
	public static string sku_pirates_parole_4 = RuntimeServices.op_Addition(prefix, "parole_4");

	[System.NonSerialized]
	public static string sku_pirates_parole_5 = RuntimeServices.op_Addition(prefix, "parole_5");

	[System.NonSerialized]
	public static string sku_pirates_parole_6 = RuntimeServices.op_Addition(prefix, "parole_6");

	[System.NonSerialized]
	public static string sku_pirates_parole_7 = RuntimeServices.op_Addition(prefix, "parole_7");

	[System.NonSerialized]
	public static string sku_pirates_parole_8 = RuntimeServices.op_Addition(prefix, "parole_8");

	[System.NonSerialized]
	public static string sku_pirates_parole_9 = RuntimeServices.op_Addition(prefix, "parole_9");

	[System.NonSerialized]
	public static string sku_pirates_parole_10 = RuntimeServices.op_Addition(prefix, "parole_10");

	[System.NonSerialized]
	public static string sku_pirates_parole_11 = RuntimeServices.op_Addition(prefix, "parole_11");

	[System.NonSerialized]
	public static string sku_pirates_parole_12 = RuntimeServices.op_Addition(prefix, "parole_12");

	[System.NonSerialized]
	public static string sku_pirates_parole_13 = RuntimeServices.op_Addition(prefix, "parole_13");

	/// <summary>
	/// Appends a flat sku-and-price list without icons or callbacks. In multiplayer only the gold
	/// packs and repair kits 3, 6 and 9 are added. Entries built with a leading false are the
	/// one-off unlocks; the rest use the two-argument constructor. Some price strings hold two
	/// amounts separated by a slash and are passed through unparsed.
	/// </summary>
	public virtual void FillAllIAPShopItems(List<IAPShopItem> items)
	{
		items.AddRange(new IAPShopItem[]{ new IAPShopItem(sku_pirates_gold_500, "0.99$"), new IAPShopItem(sku_pirates_gold_1000, "1.49$/0.99$"), new IAPShopItem(sku_pirates_gold_2500, "1.99$"), new IAPShopItem(sku_pirates_gold_4000, "2.99$"), new IAPShopItem(sku_pirates_gold_20k, "7.99$") });
		if (!MultiplayerSession.instance && !MultiplayerGame.instance)
		{
			items.AddRange(new IAPShopItem[]{ new IAPShopItem(sku_pirates_skill_point_2, "0.99$"), new IAPShopItem(sku_pirates_skill_point_5, "1.99$"), new IAPShopItem(sku_pirates_skill_point_9, "2.99$") });
		}
		if (!MultiplayerSession.instance && !MultiplayerGame.instance)
		{
			items.AddRange(new IAPShopItem[]{ new IAPShopItem(sku_pirates_ship_281, "0.99$"), new IAPShopItem(sku_pirates_ship_481, "0.99$"), new IAPShopItem(sku_pirates_ship_681, "1.49$/1.99$"), new IAPShopItem(sku_pirates_ship_781, "1.49$/1.99$"), new IAPShopItem(sku_pirates_ship_1701, "0.99$"), new IAPShopItem(sku_pirates_ship_2181, "3.99$"), new IAPShopItem(sku_pirates_ship_882, "1.99$"), new IAPShopItem(sku_pirates_ship_1981, "1.99$"), new IAPShopItem(sku_pirates_ship_981, "1.99$"), new IAPShopItem(sku_pirates_ship_1181, "2.49$/2.99$"), new IAPShopItem(sku_pirates_ship_1281, "2.99$"), new IAPShopItem(sku_pirates_ship_1282, "3.49$/3.99$"), new IAPShopItem(sku_pirates_ship_1283, "3.49$/3.99$") });
		}
		items.AddRange(new IAPShopItem[]{ new IAPShopItem(sku_pirates_repair_kit_3, "0.99$"), new IAPShopItem(sku_pirates_repair_kit_6, "1.49$/1.99$"), new IAPShopItem(sku_pirates_repair_kit_9, "1.99$/2.99$") });
		if (!MultiplayerSession.instance && !MultiplayerGame.instance)
		{
			items.AddRange(new IAPShopItem[]{ new IAPShopItem(sku_pirates_big_pack_1, "3.99$"), new IAPShopItem(sku_pirates_big_pack_2, "5.99$") });
		}
		if (!MultiplayerSession.instance && !MultiplayerGame.instance)
		{
			items.AddRange(new IAPShopItem[]{ new IAPShopItem(false, sku_pirates_all_maps, "1.49$/1.99$"), new IAPShopItem(false, sku_pirates_premium_towns, "0.99$"), new IAPShopItem(false, sku_pirates_premium_houses, "1.49$/1.99$"), new IAPShopItem(false, sku_pirates_base_fort, "1.49$/1.99$"), new IAPShopItem(false, sku_pirates_premium_customization, "2.99$") });
		}
		if (!MultiplayerSession.instance && !MultiplayerGame.instance)
		{
			items.AddRange(new IAPShopItem[]{ new IAPShopItem(false, sku_pirates_remove_ads, "1.49$/1.99$") });
		}
	}

	/// <summary>
	/// Builds the shop list for the current player. Outside multiplayer it adds in order: the next
	/// map, letters for low-reputation parties, one-off unlocks not yet owned, gold, skill points,
	/// repair kits 6 and 9, the two big packs and thirteen ships. In multiplayer only gold and the
	/// two repair kits remain. The last int argument is the number the Purchase callbacks read as
	/// customValInt1. The bool is true for repeatable grants and false for maps, letters and
	/// unlocks.
	/// </summary>
	public virtual void FillShopItems(List<IAPShopItem> items)
	{
		if (!MultiplayerSession.instance && !MultiplayerGame.instance)
		{
			// At most one map item is added: the one whose number is maxMap + 1. For example,
			// maxMap 3 offers map_4 for 1500 gold. With maxMap at 12 or outside 0 to 11, no map is
			// offered.
			if (Player.maxMap == 0)
			{
				items.Add(new IAPShopItem(IAPItemType.GoldPrice, false, sku_pirates_map_1, "300", iconMap, new ItemCallback(PurchaseMap), 1));
			}
			if (Player.maxMap == 1)
			{
				items.Add(new IAPShopItem(IAPItemType.GoldPrice, false, sku_pirates_map_2, "500", iconMap, new ItemCallback(PurchaseMap), 2));
			}
			if (Player.maxMap == 2)
			{
				items.Add(new IAPShopItem(IAPItemType.GoldPrice, false, sku_pirates_map_3, "1000", iconMap, new ItemCallback(PurchaseMap), 3));
			}
			if (Player.maxMap == 3)
			{
				items.Add(new IAPShopItem(IAPItemType.GoldPrice, false, sku_pirates_map_4, "1500", iconMap, new ItemCallback(PurchaseMap), 4));
			}
			if (Player.maxMap == 4)
			{
				items.Add(new IAPShopItem(IAPItemType.GoldPrice, false, sku_pirates_map_5, "2000", iconMap, new ItemCallback(PurchaseMap), 5));
			}
			if (Player.maxMap == 5)
			{
				items.Add(new IAPShopItem(IAPItemType.GoldPrice, false, sku_pirates_map_6, "3500", iconMap, new ItemCallback(PurchaseMap), 6));
			}
			if (Player.maxMap == 6)
			{
				items.Add(new IAPShopItem(IAPItemType.GoldPrice, false, sku_pirates_map_7, "5000", iconMap, new ItemCallback(PurchaseMap), 7));
			}
			if (Player.maxMap == 7)
			{
				items.Add(new IAPShopItem(IAPItemType.GoldPrice, false, sku_pirates_map_8, "7000", iconMap, new ItemCallback(PurchaseMap), 8));
			}
			if (Player.maxMap == 8)
			{
				items.Add(new IAPShopItem(IAPItemType.GoldPrice, false, sku_pirates_map_9, "9000", iconMap, new ItemCallback(PurchaseMap), 9));
			}
			if (Player.maxMap == 9)
			{
				items.Add(new IAPShopItem(IAPItemType.GoldPrice, false, sku_pirates_map_10, "12000", iconMap, new ItemCallback(PurchaseMap), 10));
			}
			if (Player.maxMap == 10)
			{
				items.Add(new IAPShopItem(IAPItemType.GoldPrice, false, sku_pirates_map_11, "15000", iconMap, new ItemCallback(PurchaseMap), 11));
			}
			if (Player.maxMap == 11)
			{
				items.Add(new IAPShopItem(IAPItemType.GoldPrice, false, sku_pirates_map_12, "20000", iconMap, new ItemCallback(PurchaseMap), 12));
			}
		}
		if (!MultiplayerSession.instance && !MultiplayerGame.instance)
		{
			// A letter is offered for each party whose reputation is below sailor, all at 2000.
			// The first five parties need no further check. Parties 6 to 13 must also pass
			// Party.IsAvailable.
			if (Player.GetReputation(eParty.british) < Reputation.sailor)
			{
				items.Add(new IAPShopItem(IAPItemType.GoldPrice, false, sku_pirates_parole_1, "2000", iconLetter, new ItemCallback(PurchaseParole), 1));
			}
			if (Player.GetReputation(eParty.spain) < Reputation.sailor)
			{
				items.Add(new IAPShopItem(IAPItemType.GoldPrice, false, sku_pirates_parole_2, "2000", iconLetter, new ItemCallback(PurchaseParole), 2));
			}
			if (Player.GetReputation(eParty.french) < Reputation.sailor)
			{
				items.Add(new IAPShopItem(IAPItemType.GoldPrice, false, sku_pirates_parole_3, "2000", iconLetter, new ItemCallback(PurchaseParole), 3));
			}
			if (Player.GetReputation(eParty.denmark) < Reputation.sailor)
			{
				items.Add(new IAPShopItem(IAPItemType.GoldPrice, false, sku_pirates_parole_4, "2000", iconLetter, new ItemCallback(PurchaseParole), 4));
			}
			if (Player.GetReputation(eParty.netherland) < Reputation.sailor)
			{
				items.Add(new IAPShopItem(IAPItemType.GoldPrice, false, sku_pirates_parole_5, "2000", iconLetter, new ItemCallback(PurchaseParole), 5));
			}
			if (Player.GetReputation(eParty.portugal) < Reputation.sailor && Party.IsAvailable(eParty.portugal))
			{
				items.Add(new IAPShopItem(IAPItemType.GoldPrice, false, sku_pirates_parole_6, "2000", iconLetter, new ItemCallback(PurchaseParole), 6));
			}
			if (Player.GetReputation(eParty.usa) < Reputation.sailor && Party.IsAvailable(eParty.usa))
			{
				items.Add(new IAPShopItem(IAPItemType.GoldPrice, false, sku_pirates_parole_7, "2000", iconLetter, new ItemCallback(PurchaseParole), 7));
			}
			if (Player.GetReputation(eParty.haiti) < Reputation.sailor && Party.IsAvailable(eParty.haiti))
			{
				items.Add(new IAPShopItem(IAPItemType.GoldPrice, false, sku_pirates_parole_8, "2000", iconLetter, new ItemCallback(PurchaseParole), 8));
			}
			if (Player.GetReputation(eParty.venezuela) < Reputation.sailor && Party.IsAvailable(eParty.venezuela))
			{
				items.Add(new IAPShopItem(IAPItemType.GoldPrice, false, sku_pirates_parole_9, "2000", iconLetter, new ItemCallback(PurchaseParole), 9));
			}
			if (Player.GetReputation(eParty.colombia) < Reputation.sailor && Party.IsAvailable(eParty.colombia))
			{
				items.Add(new IAPShopItem(IAPItemType.GoldPrice, false, sku_pirates_parole_10, "2000", iconLetter, new ItemCallback(PurchaseParole), 10));
			}
			if (Player.GetReputation(eParty.mexico) < Reputation.sailor && Party.IsAvailable(eParty.mexico))
			{
				items.Add(new IAPShopItem(IAPItemType.GoldPrice, false, sku_pirates_parole_11, "2000", iconLetter, new ItemCallback(PurchaseParole), 11));
			}
			if (Player.GetReputation(eParty.panama) < Reputation.sailor && Party.IsAvailable(eParty.panama))
			{
				items.Add(new IAPShopItem(IAPItemType.GoldPrice, false, sku_pirates_parole_12, "2000", iconLetter, new ItemCallback(PurchaseParole), 12));
			}
			if (Player.GetReputation(eParty.dominican) < Reputation.sailor && Party.IsAvailable(eParty.dominican))
			{
				items.Add(new IAPShopItem(IAPItemType.GoldPrice, false, sku_pirates_parole_13, "2000", iconLetter, new ItemCallback(PurchaseParole), 13));
			}
		}
		// Player.special is checked for null before any Has call, so these unlock entries are
		// skipped entirely while it is unset. Remove ads also needs ads to be active and not
		// already removed.
		if (!MultiplayerSession.instance && !MultiplayerGame.instance && Player.special != null && !Player.special.HasRemovedAds() && GameAdsController.AdsAreActive())
		{
			// With Platform.noIAPshop the price string is a gold amount instead of a store price,
			// and the loop at the end of this method turns the item into a gold purchase.
			items.Add(new IAPShopItem(IAPItemType.InAppPurchase, false, sku_pirates_remove_ads, Platform.noIAPshop ? "1500" : "1.49$/1.99$", iconRemoveAds, new ItemCallback(PurchaseNonConsumable), 1));
		}
		if (!MultiplayerSession.instance && !MultiplayerGame.instance && Player.special != null)
		{
			if (!Player.special.HasPremiumTowns())
			{
				items.Add(new IAPShopItem(IAPItemType.InAppPurchase, false, sku_pirates_premium_towns, Platform.noIAPshop ? "1000" : "0.99$", iconMap, new ItemCallback(PurchaseNonConsumable), 1));
			}
			if (!Player.special.HasPremiumHouses())
			{
				items.Add(new IAPShopItem(IAPItemType.InAppPurchase, false, sku_pirates_premium_houses, Platform.noIAPshop ? "1500" : "1.49$/1.99$", iconBuildings, new ItemCallback(PurchaseNonConsumable), 1));
			}
			if (!Player.special.HasBaseFort())
			{
				items.Add(new IAPShopItem(IAPItemType.InAppPurchase, false, sku_pirates_base_fort, Platform.noIAPshop ? "1500" : "1.49$/1.99$", iconBuildings, new ItemCallback(PurchaseNonConsumable), 1));
			}
			if (!Player.special.HasPremiumCustomization())
			{
				items.Add(new IAPShopItem(IAPItemType.InAppPurchase, false, sku_pirates_premium_customization, Platform.noIAPshop ? "3000" : "2.99$", iconCustomization, new ItemCallback(PurchaseNonConsumable), 1));
			}
		}
		// Gold packs exist only when the platform has a real store, since they are never converted
		// to gold prices. Players below level 5 see the 500 pack, players at level 5 or above see
		// the 20k pack, and the 1000, 2500 and 4000 packs always show.
		if (!Platform.noIAPshop)
		{
			if (Player.GetLevel() < 5)
			{
				items.Add(new IAPShopItem(IAPItemType.InAppPurchase, true, sku_pirates_gold_500, "0.99$", iconGold, new ItemCallback(PurchaseGold), 500));
			}
			items.Add(new IAPShopItem(IAPItemType.InAppPurchase, true, sku_pirates_gold_1000, "1.49$/1.99$", iconGold, new ItemCallback(PurchaseGold), 1000));
			items.Add(new IAPShopItem(IAPItemType.InAppPurchase, true, sku_pirates_gold_2500, "1.99$", iconGold, new ItemCallback(PurchaseGold), 2500));
			items.Add(new IAPShopItem(IAPItemType.InAppPurchase, true, sku_pirates_gold_4000, "2.99$", iconGold, new ItemCallback(PurchaseGold), 4000));
			if (Player.GetLevel() >= 5)
			{
				items.Add(new IAPShopItem(IAPItemType.InAppPurchase, true, sku_pirates_gold_20k, "7.99$", iconGold, new ItemCallback(PurchaseGold), 20000));
			}
		}
		if (!MultiplayerSession.instance && !MultiplayerGame.instance)
		{
			items.Add(new IAPShopItem(IAPItemType.InAppPurchase, true, sku_pirates_skill_point_2, Platform.noIAPshop ? "1500" : "0.99$", iconSkillPoint, new ItemCallback(PurchaseSkillPoint), 2));
			items.Add(new IAPShopItem(IAPItemType.InAppPurchase, true, sku_pirates_skill_point_5, Platform.noIAPshop ? "3000" : "1.99$", iconSkillPoint, new ItemCallback(PurchaseSkillPoint), 5));
			items.Add(new IAPShopItem(IAPItemType.InAppPurchase, true, sku_pirates_skill_point_9, Platform.noIAPshop ? "5000" : "2.99$", iconSkillPoint, new ItemCallback(PurchaseSkillPoint), 9));
		}
		// Repair kits 6 and 9 are added in every mode, including multiplayer. The 3-kit sku has no
		// entry here, so FindIAPShopItemFromSku returns null for it.
		items.Add(new IAPShopItem(IAPItemType.InAppPurchase, true, sku_pirates_repair_kit_6, Platform.noIAPshop ? "1500" : "1.49$/1.99$", iconRepair, new ItemCallback(PurchaseRepairKit), 6));
		items.Add(new IAPShopItem(IAPItemType.InAppPurchase, true, sku_pirates_repair_kit_9, Platform.noIAPshop ? "2000" : "1.99$/2.99$", iconRepair, new ItemCallback(PurchaseRepairKit), 9));
		if (!MultiplayerSession.instance && !MultiplayerGame.instance)
		{
			items.Add(new IAPShopItem(IAPItemType.InAppPurchase, true, sku_pirates_big_pack_1, Platform.noIAPshop ? "4000" : "3.99$", iconGift, new ItemCallback(PurchaseGiftPack), 1));
			items.Add(new IAPShopItem(IAPItemType.InAppPurchase, true, sku_pirates_big_pack_2, Platform.noIAPshop ? "6000" : "5.99$", iconGift, new ItemCallback(PurchaseGiftPack), 2));
		}
		if (!MultiplayerSession.instance && !MultiplayerGame.instance)
		{
			// Ship order here sets display order and differs from the numeric order of the ids.
			// Each number is the ship id that PurchaseShip looks up.
			items.Add(new IAPShopItem(IAPItemType.InAppPurchase, true, sku_pirates_ship_281, Platform.noIAPshop ? "1000" : "0.99$", iconShip, new ItemCallback(PurchaseShip), 281));
			items.Add(new IAPShopItem(IAPItemType.InAppPurchase, true, sku_pirates_ship_481, Platform.noIAPshop ? "1000" : "0.99$", iconShip, new ItemCallback(PurchaseShip), 481));
			items.Add(new IAPShopItem(IAPItemType.InAppPurchase, true, sku_pirates_ship_681, Platform.noIAPshop ? "1500" : "1.49$/1.99$", iconShip, new ItemCallback(PurchaseShip), 681));
			items.Add(new IAPShopItem(IAPItemType.InAppPurchase, true, sku_pirates_ship_781, Platform.noIAPshop ? "1500" : "1.49$/1.99$", iconShip, new ItemCallback(PurchaseShip), 781));
			items.Add(new IAPShopItem(IAPItemType.InAppPurchase, true, sku_pirates_ship_2181, Platform.noIAPshop ? "5000" : "3.99$", iconShip, new ItemCallback(PurchaseShip), 2181));
			items.Add(new IAPShopItem(IAPItemType.InAppPurchase, true, sku_pirates_ship_1701, Platform.noIAPshop ? "1000" : "0.99$", iconShip, new ItemCallback(PurchaseShip), 1701));
			items.Add(new IAPShopItem(IAPItemType.InAppPurchase, true, sku_pirates_ship_882, Platform.noIAPshop ? "2000" : "1.99$", iconShip, new ItemCallback(PurchaseShip), 882));
			items.Add(new IAPShopItem(IAPItemType.InAppPurchase, true, sku_pirates_ship_1981, Platform.noIAPshop ? "2000" : "1.99$", iconShip, new ItemCallback(PurchaseShip), 1981));
			items.Add(new IAPShopItem(IAPItemType.InAppPurchase, true, sku_pirates_ship_981, Platform.noIAPshop ? "2000" : "1.99$", iconShip, new ItemCallback(PurchaseShip), 981));
			items.Add(new IAPShopItem(IAPItemType.InAppPurchase, true, sku_pirates_ship_1181, Platform.noIAPshop ? "2500" : "2.49$/2.99$", iconShip, new ItemCallback(PurchaseShip), 1181));
			items.Add(new IAPShopItem(IAPItemType.InAppPurchase, true, sku_pirates_ship_1281, Platform.noIAPshop ? "3000" : "2.99$", iconShip, new ItemCallback(PurchaseShip), 1281));
			items.Add(new IAPShopItem(IAPItemType.InAppPurchase, true, sku_pirates_ship_1282, Platform.noIAPshop ? "3000" : "3.49$/3.99$", iconShip, new ItemCallback(PurchaseShip), 1282));
			items.Add(new IAPShopItem(IAPItemType.InAppPurchase, true, sku_pirates_ship_1283, Platform.noIAPshop ? "3000" : "3.49$/3.99$", iconShip, new ItemCallback(PurchaseShip), 1283));
		}
		// Without a store, every InAppPurchase item becomes GoldPrice after the list is built.
		// This pairs with the gold-amount price strings chosen above, and it also converts any
		// InAppPurchase items already in the list passed in.
		if (Platform.noIAPshop)
		{
			for (int i = 0; i < items.Count; i++)
			{
				if (items[i].type == IAPItemType.InAppPurchase)
				{
					items[i].type = IAPItemType.GoldPrice;
				}
			}
		}
	}

	/// <summary>
	/// Builds a fresh list from FillShopItems and returns the first item whose sku or salesku
	/// equals the argument, ignoring case. Only items visible in the current state can be found.
	/// With maxMap 3, map_2 returns null, and in multiplayer a ship sku returns null.
	/// </summary>
	public virtual IAPShopItem FindIAPShopItemFromSku(string sku)
	{
		List<IAPShopItem> list = new List<IAPShopItem>();
		FillShopItems(list);
		for (int i = 0; i < list.Count; i++)
		{
			if (string.Equals(list[i].sku, sku, StringComparison.OrdinalIgnoreCase) || string.Equals(list[i].salesku, sku, StringComparison.OrdinalIgnoreCase))
			{
				return list[i];
			}
		}
		return null;
	}

	/// <summary>
	/// Grants a sku reported from outside the store flow by running the same OnPurchasedItem path,
	/// including the save. A sku not currently in the shop list is logged and ignored.
	/// </summary>
	public virtual void AddSkuFromOtherSource(string sku)
	{
		DevConsole.Log(("IAP: AddSkuFromOtherSource " + sku));
		List<IAPShopItem> list = new List<IAPShopItem>();
		FillShopItems(list);
		IAPShopItem foundItem = FindIAPShopItemFromSku(sku);
		if (foundItem == null)
		{
			DevConsole.Log(("IAP: AddSkuFromOtherSource - not found " + sku));
		}
		else
		{
			OnPurchasedItem(foundItem);
		}
	}

	public virtual void Main()
	{
	}

	public GameIAPShop_Callbacks()
	{
	}
}

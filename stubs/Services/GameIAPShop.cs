// Stands in for the in-app purchase shop (billing) and its window: gold-priced items are sold for gold, nothing is paid for with money, nothing is free, no reward is on offer.
using System.Collections.Generic;
using UnityEngine;

public class GameIAPShop : MonoBehaviour
{
	public GameIAPShop_Callbacks gameCallbacks;
	// A row of the list: texts "Name" and "Price" and a button "Button_Buy" that sends OnBuy with the row's number.
	public GameObject itemTemplate;
	public TextMesh info;

	List<IAPShopItem> items = new List<IAPShopItem>();
	List<GameObject> rows = new List<GameObject>();

	public virtual void OnEnable()
	{
		info.text = string.Empty;
		ShowItems();
	}

	// The rows Item_<n>, one for each item gameCallbacks offers now.
	public virtual void ShowItems()
	{
		foreach (GameObject row in rows)
			Destroy(row);
		rows.Clear();
		items.Clear();
		gameCallbacks.FillShopItems(items);
		for (int i = 0; i < items.Count; i++)
		{
			GameObject row = (GameObject)Instantiate(itemTemplate);
			row.name = "Item_" + i;
			row.transform.parent = transform;
			row.SetActive(true);
			((TextMesh)row.transform.Find("Name").GetComponent(typeof(TextMesh))).text = Trl.Get("tName_" + GetSkuForTrl(items[i].sku));
			((TextMesh)row.transform.Find("Price").GetComponent(typeof(TextMesh))).text = items[i].type == IAPItemType.GoldPrice ? items[i].price + " " + Trl.Get("tGold") : items[i].price;
			row.transform.Find("Button_Buy").SendMessage("MUI_SetParam", i);
			rows.Add(row);
		}
	}

	// A gold-priced item costs its price in gold; any other goes to the billing service, which takes no payment.
	public virtual void OnBuy(int n)
	{
		IAPShopItem item = items[n];
		string name = Trl.Get("tName_" + GetSkuForTrl(item.sku));
		if (item.type != IAPItemType.GoldPrice)
		{
			Debug.Log("IAP: billing did not take payment for " + item.sku);
			info.text = "Not paid: " + name + ". Nothing was bought.";
			return;
		}
		int price = int.Parse(item.price);
		if (Player.GetGold() < price)
		{
			info.text = "You don't have enough gold.";
			return;
		}
		Player.AddGold(-price);
		gameCallbacks.OnPurchasedItem(item);
		ShowItems();
		info.text = "Bought: " + name;
	}

	public static bool HaveFreeBonusItem()
	{
		return false;
	}

	public static string GetFreeBonusItemSku()
	{
		return string.Empty;
	}

	public static bool IsWatchAdvertisementRewardPossible()
	{
		return false;
	}

	public static int GetWatchRewardVideoAdGold()
	{
		return 100;
	}

	/// <summary>
	/// Callers prefix the result with "tName_", so the sku itself is the rest of the key.
	/// </summary>
	public static string GetSkuForTrl(string sku)
	{
		return sku;
	}

	/// <summary>
	/// Reached only when a reward video reports it was watched; GameAdsController never shows one.
	/// </summary>
	public virtual void RewardVideoAdWatchedCallback(string sku)
	{
		Debug.Log("IAP: RewardVideoAdWatchedCallback " + sku);
		if (gameCallbacks)
			gameCallbacks.OnAddGoldReward(GetWatchRewardVideoAdGold());
	}
}

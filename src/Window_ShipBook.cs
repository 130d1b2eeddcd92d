using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The shipyard's ship book, opened by BuyShipButton in a town that is not small. While open, the game
/// is in book mode: one preview ship of the book at a time (next/previous), its name and price, bought
/// with gold. The book holds the classes the ship types window lists; a ship the shop sells as an item
/// is premium and not sold for gold here.
/// </summary>
[System.Serializable]
public class Window_ShipBook : MonoBehaviour
{
	public TextMesh nameText;

	public TextMesh priceText;

	public GameObject buttonBuy;

	public GameIAPShop_Callbacks shop;

	private List<ShipBookItem> book;

	private int index;

	public virtual void OnEnable()
	{
		book = new List<ShipBookItem>();
		// Ship type ids are the class number × 100 + variant.
		for (int t = (int)eShipType.sloop; t < (int)eShipType.num; t++)
			for (int id = t * 100 + 1; id < t * 100 + 100; id++)
				if (ShipData.Get(id))
				{
					ShipBookItem item = new ShipBookItem();
					item.id = id;
					item.type = (eShipType)t;
					item.premium = shop.FindIAPShopItemFromSku(GameIAPShop_Callbacks.prefix_ship + id) != null;
					item.name = item.premium ? Trl.Get("tName_" + GameIAPShop_Callbacks.prefix_ship + id) : ShipData.GetTypeName(id);
					book.Add(item);
				}
		index = 0;
		Player.OnSetShipBookMode(true);
		ShowShip();
	}

	public virtual void OnDisable()
	{
		Player.OnSetShipBookMode(false);
	}

	/// <summary>
	/// d is +1 for the next ship of the book, -1 for the previous one.
	/// </summary>
	public virtual void OnNext(int d)
	{
		index = (index + d + book.Count) % book.Count;
		ShowShip();
	}

	private void ShowShip()
	{
		ShipBookItem item = book[index];
		Player.CreateShipBookShip(item.id);
		nameText.text = item.name;
		priceText.text = item.premium ? Trl.Get("tShipBookPremium") : Trl.Get("tPrice") + ": " + GetPrice();
		buttonBuy.SetActive(!item.premium);
	}

	/// <summary>
	/// The preview ship's buy price times the shipyard's price multiplier.
	/// </summary>
	private int GetPrice()
	{
		return (int)(ShipControl.GetShip().manifest.GetBuyPrice() * MUI_data.GetFloat(eSlider.shipyardPriceMul));
	}

	public virtual void OnBuy()
	{
		int price = GetPrice();
		if (book[index].premium)
			return;
		if (Player.GetGold() < price)
		{
			priceText.text = Trl.Get("tPrice") + ": " + price + "\n" + Trl.Get("tRenameShipGoldMissing");
			return;
		}
		Player.AddGold(-price);
		Player.CreateBoughtShip(book[index].id);
		Player.RaiseChangesCounter();
	}
}

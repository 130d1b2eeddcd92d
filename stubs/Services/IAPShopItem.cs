// Stands in for the in-app purchase shop's item (billing): data only, nothing here buys.
using UnityEngine;

[System.Serializable]
public class IAPShopItem
{
	public IAPItemType type;
	public bool consumable;
	public string sku;
	public string salesku;
	public string price;
	public Material iconMaterial;
	public Boo.Lang.ICallable purchaseItemCallback;
	public int customValInt1;

	public IAPShopItem(string sku, string price) : this(true, sku, price)
	{
	}

	public IAPShopItem(bool consumable, string sku, string price)
	{
		this.consumable = consumable;
		this.sku = sku;
		this.price = price;
	}

	public IAPShopItem(IAPItemType type, bool consumable, string sku, string price, Material iconMaterial, Boo.Lang.ICallable purchaseItemCallback, int customValInt1) : this(consumable, sku, price)
	{
		this.type = type;
		this.iconMaterial = iconMaterial;
		this.purchaseItemCallback = purchaseItemCallback;
		this.customValInt1 = customValInt1;
	}
}

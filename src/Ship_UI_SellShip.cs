/*
 * Shows the controlled ship's type, name and sell price. On confirmation the ship is sold:
 * reputation and gold are credited with the sell price and the ship is removed. The panel then
 * closes through its close button.
 */
using System;
using Boo.Lang.Runtime;
using UnityEngine;

[Serializable]
public class Ship_UI_SellShip : MonoBehaviour
{
	public void Main()
	{
	}

	public TextMesh textName;

	public TextMesh textPrice;

	public GameObject buttonClose;

	private Manifest m;

	public virtual void OnEnable()
	{
		Ship s = ShipControl.GetShip();
		SetManifest(s ? s.manifest : null);
	}

	public virtual void SetManifest(Manifest mi)
	{
		m = mi;
		if (m == null)
		{
			textName.text = string.Empty;
			textPrice.text = string.Empty;
		}
		else
		{
			ShipControl.SelectShip(m.ship);
			textName.text = RuntimeServices.op_Addition(RuntimeServices.op_Addition(ShipData.GetTypeName(m.typeID), "  "), m.myName);
			textPrice.text = RuntimeServices.op_Addition(RuntimeServices.op_Addition(Trl.Get("tPrice"), ": "), m.GetSellPrice());
		}
	}

	public virtual void OnSellShip()
	{
		if (m != null)
		{
			Player.AddReputationFromShopTransaction(m.GetSellPrice());
			Player.AddGold(m.GetSellPrice());
			Player.RemoveShip(m);
			Player.RaiseChangesCounter();
		}
		// Closes the panel even when no manifest is set.
		buttonClose.SendMessage("Click");
	}
}

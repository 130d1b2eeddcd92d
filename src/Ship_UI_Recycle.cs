/*
 * Scraps the selected ship into materials stored in this base's warehouse. SetManifest totals the
 * wood, sailcloth and guns the ship yields, lets the shipyard adjust the wood and sailcloth, and
 * adds matching cargo from the hold. It shows the results and enables the button only if a
 * warehouse exists and the total weight fits its free space. OnRecycle then deposits those stored
 * totals and removes the ship.
 */
using System;
using Boo.Lang.Runtime;
using UnityEngine;

[Serializable]
public class Ship_UI_Recycle : MonoBehaviour
{
	public Ship_UI_Recycle()
	{
	}

	public virtual void OnEnable()
	{
		Ship s = ShipControl.GetShip();
		this.SetManifest(s ? s.manifest : null);
	}

	public virtual void SetManifest(Manifest mi)
	{
		this.m = mi;
		this.warehouse = Player.GetWarehouseManifestInThisBase();
		this.shipyard = Player.GetShipyardManifestInThisBase();
		// The shipWood and shipSailcloth locals keep the ship's own yield before the shipyard
		// change. Anything above them, whether shipyard gain or hold cargo, is shown after a plus
		// sign: 30 from the ship plus 12 in the hold displays "30+12".
		int shipWood = this.wood = 0;
		int shipSailcloth = this.sailcloth = 0;
		this.guns = 0;
		if (this.m != null)
		{
			if (this.m.ship)
			{
				shipWood = (this.wood = this.m.ship.GetWoodsCountForRecycle());
				shipSailcloth = (this.sailcloth = this.m.ship.GetSailClothCountForRecycle());
				this.guns = this.m.ship.GetGunsCountForRecycle();
			}
			if (!RuntimeServices.EqualityOperator(this.shipyard, null))
			{
				this.wood = BData.GetShipyardRecycleCargoCount(this.shipyard, eCargo.wood, this.wood);
				this.sailcloth = BData.GetShipyardRecycleCargoCount(this.shipyard, eCargo.sailCloth, this.sailcloth);
			}
			this.wood += this.m.hold.GetCount(eCargo.wood);
			this.sailcloth += this.m.hold.GetCount(eCargo.sailCloth);
			this.guns += this.m.hold.GetCount(eCargo.cannon);
		}
		if (this.m != null)
		{
			ShipControl.SelectShip(this.m.ship);
		}
		if (this.wood > shipWood)
		{
			this.valueWood.text = RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(string.Empty, shipWood), "+"), this.wood - shipWood);
		}
		else
		{
			this.valueWood.text = RuntimeServices.op_Addition(string.Empty, this.wood);
		}
		if (this.sailcloth > shipSailcloth)
		{
			this.valueSailcloth.text = RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(string.Empty, shipSailcloth), "+"), this.sailcloth - shipSailcloth);
		}
		else
		{
			this.valueSailcloth.text = RuntimeServices.op_Addition(string.Empty, this.sailcloth);
		}
		this.valueGuns.text = RuntimeServices.op_Addition(string.Empty, this.guns);
		// When no warehouse is found the button is disabled, but neither info label is toggled.
		if (this.m == null || this.warehouse == null)
		{
			this.buttonRecycle.SendMessage("SetEnabled", false);
			return;
		}
		int recycleWeight = Cargo.GetWeight(eCargo.wood, this.wood) + Cargo.GetWeight(eCargo.sailCloth, this.sailcloth) + Cargo.GetWeight(eCargo.cannon, this.guns);
		Debug.Log(RuntimeServices.op_Addition(RuntimeServices.op_Addition((object)recycleWeight, "  warehouse "), this.warehouse.hold.GetFreeSpace()));
		if (recycleWeight > this.warehouse.hold.GetFreeSpace())
		{
			this.buttonRecycle.SendMessage("SetEnabled", false);
			this.shipyardInfo.gameObject.SetActive(false);
			this.labelWarehouseInfo.gameObject.SetActive(true);
			return;
		}
		this.buttonRecycle.SendMessage("SetEnabled", true);
		this.shipyardInfo.gameObject.SetActive(true);
		this.labelWarehouseInfo.gameObject.SetActive(false);
	}

	/// <summary>
	/// Deposits the totals computed by the last SetManifest call, so it depends on that call having
	/// run for the same ship. The ship is removed even when no warehouse was found.
	/// </summary>
	public virtual void OnRecycle()
	{
		if (this.warehouse != null)
		{
			if (this.wood > 0)
			{
				this.warehouse.hold.Add(eCargo.wood, this.wood);
			}
			if (this.sailcloth > 0)
			{
				this.warehouse.hold.Add(eCargo.sailCloth, this.sailcloth);
			}
			if (this.guns > 0)
			{
				this.warehouse.hold.Add(eCargo.cannon, this.guns);
			}
		}
		if (this.m != null)
		{
			Player.RemoveShip(this.m);
		}
		Player.RaiseChangesCounter();
		this.buttonClose.SendMessage("Click");
	}

	public virtual void Main()
	{
	}

	public TextMesh valueWood;

	public TextMesh valueSailcloth;

	public TextMesh valueGuns;

	public TextMesh labelWarehouseInfo;

	public TextMesh shipyardInfo;

	public GameObject buttonRecycle;

	public GameObject buttonClose;

	private Manifest m;

	private Manifest warehouse;

	private Manifest shipyard;

	private int wood;

	private int sailcloth;

	private int guns;
}

/*
 * Renames the selected ship for a gold price set by its type. OnEnable records the starting name.
 * SetManifest fills the input, shows the price and disables the button when gold is short.
 * OnRename cleans the new name and deducts the price.
 */
using System;
using Boo.Lang.Runtime;
using UnityEngine;

[Serializable]
public class Ship_UI_Rename : MonoBehaviour
{
	public Ship_UI_Rename()
	{
		this.maxNameLength = 16;
	}

	public virtual void OnEnable()
	{
		Ship s = ShipControl.GetShip();
		this.SetManifest(s ? s.manifest : null);
		string text;
		if (RuntimeServices.EqualityOperator(this.m, null))
		{
			text = string.Empty;
		}
		else
		{
			text = this.m.myName;
		}
		this.startInputName = text;
	}

	public virtual void SetManifest(Manifest mi)
	{
		this.m = mi;
		if (this.m == null)
		{
			this.inputName.text = string.Empty;
			return;
		}
		ShipControl.SelectShip(this.m.ship);
		this.inputName.text = this.m.myName;
		int renamePrice = ShipData.GetRenamePrice(this.m.typeID);
		this.infoText.text = Trl.GetFormat("tRenameShipInfo", renamePrice.ToString());
		if (Player.GetGold() < renamePrice)
		{
			this.infoText.text = RuntimeServices.op_Addition(this.infoText.text, "\n");
			this.infoText.text = RuntimeServices.op_Addition(this.infoText.text, Trl.Get("tRenameShipGoldMissing"));
			this.buttonRename.SendMessage("SetEnabled", false);
		}
		else
		{
			this.buttonRename.SendMessage("SetEnabled", true);
		}
		this.infoText.gameObject.SendMessage("TextChanged", SendMessageOptions.DontRequireReceiver);
	}

	public virtual void OnGenerateShipName()
	{
		this.inputName.text = NameGenerator.Get();
	}

	/// <summary>
	/// Truncates to maxNameLength first and then turns each listed symbol into a space. With the
	/// default 16, "Sea:Wolf/II" becomes "Sea Wolf II".
	/// </summary>
	public virtual string CutOffName(string _name)
	{
		string text = _name;
		if (text.Length > this.maxNameLength)
		{
			text = text.Substring(0, this.maxNameLength);
		}
		string forbiddenChars = "%&*()+|\\[]{};:,/?<>";
		for (int i = 0; i < forbiddenChars.Length; i++)
		{
			text = text.Replace(forbiddenChars[i], " "[0]);
		}
		return text;
	}

	public virtual void OnRename()
	{
		// No ship, empty or unchanged input returns without charging.
		if (this.m == null || this.inputName.text.Length == 0 || this.inputName.text == this.startInputName)
		{
			return;
		}
		// The unchanged-name check above compares the raw input before this cleanup. The gold
		// deduction is clamped so the balance never drops below zero.
		this.m.myName = this.CutOffName(this.inputName.text);
		Player.SetGold(Mathf.Max(Player.GetGold() - ShipData.GetRenamePrice(this.m.typeID), 0));
		Player.RaiseChangesCounter();
		this.buttonClose.SendMessage("Click");
	}

	public virtual void Main()
	{
	}

	public TextMesh infoText;

	public MUI_InputText inputName;

	public GameObject buttonRename;

	public GameObject buttonClose;

	public int maxNameLength;

	private string startInputName;

	private Manifest m;
}

/*
 * Fills one row of a fleet list with a ship's name, type, stats and buttons, and switches the ship
 * between sailing and staying in port. Whether a ship is active comes from the multiplayer session
 * when one exists, and otherwise from the manifest's activeShip flag. Each change goes through
 * SetIsActiveShip and then Init to redraw the row. In multiplayer, selecting a ship that fills the
 * allowed count sends the other rows of the parent list to port. Update tints the background to
 * mark the controlled ship.
 */
using System;
using Boo.Lang.Runtime;
using UnityEngine;
using UnityScript.Lang;

[Serializable]
public class Ship_UI_ShipLine : MonoBehaviour
{
	public void Main()
	{
	}

	public TextMesh[] text;

	public GameObject[] button;

	public Renderer bkg;

	public TextMesh textMultiplayerCount;

	public Color colorNotSelectable;

	public Ship_HP_bar shipHP;

	private Ship_UI_Ships parent;

	private Manifest m;

	private int mIdx;

	private Manifest changeShip;

	private int time;

	public virtual void SetChangeShip(Manifest m)
	{
		// button[2] is shown only while there is a ship to swap order with.
		if (m == null)
			button[2].SetActive(false);
		else
			button[2].SetActive(true);
		changeShip = m;
	}

	public virtual void ChangeShipOrder()
	{
		if (changeShip == null)
		{
			return;
		}
		// Swaps this row's ship with changeShip in the player's ship order.
		Player.ChangeShipOrder(m, changeShip);
	}

	public virtual void Init(Ship_UI_Ships p, Manifest mi, int idx)
	{
		parent = p;
		m = mi;
		mIdx = idx;
		if ((bool)m.ship)
		{
			if ((bool) shipHP) shipHP.SetShip(m.ship);
		}
		else
		{
			if (m != null)
			{
				if ((bool) shipHP) shipHP.SetShipManifest(m);
			}
			else
				if ((bool) shipHP) shipHP.SetShip(null);
		}
		ShipDataElement shipDataElement = ShipData.Get(m.typeID);
		// Rows with more than two buttons get sail and port buttons. Shorter rows show the active
		// state through text alpha instead: 1 when active, 0.6 otherwise.
		if (button != null && Extensions.get_length(button) > 2)
		{
			bool hasSailCrew;
			// Without a button[3] the crew check is skipped and crew counts as present.
			if ((bool)button[3])
			{
				hasSailCrew = m.HasSailCrew();
			}
			else
			{
				hasSailCrew = true;
			}
			if ((bool)button[3]) button[3].SetActive(!hasSailCrew);
			// button[0] shows when the ship is not active and has sail crew, and button[1] when it
			// is active and has crew; with no crew, only button[3] shows.
			button[0].SetActive(!(!(!GetIsActiveShip()) || !hasSailCrew));
			button[1].SetActive(!(!GetIsActiveShip() || !hasSailCrew));
			if ((bool)button[2]) button[2].SetActive(!RuntimeServices.EqualityOperator(changeShip, null));
		}
		else
		{
			if (GetIsActiveShip())
			{
				int i = 0;
				TextMesh[] array = text;
				for (int j = array.Length; i < j; ++i)
				{
					Color color = array[i].color;
					color.a = 1f;
					array[i].color = color;
				}
			}
			else
			{
				int i = 0;
				TextMesh[] array = text;
				for (int j = array.Length; i < j; ++i)
				{
					Color color = array[i].color;
					color.a = 0.6f;
					array[i].color = color;
				}
			}
		}
		text[0].text = m.myName;
		text[1].text = ShipData.GetTypeName(m.typeID);
		text[2].text = Ship_Info.HullTextNum(m);
		text[3].text = Ship_Info.SailTextNum(m);
		text[4].text = Ship_Info.CrewTextNum(m);
		text[5].text = Ship_Info.GunsTextNum(m);
		text[6].text = Ship_Info.CargoTextNum(m);
		if (Extensions.get_length(text) > 7)
		{
			text[7].text = RuntimeServices.op_Addition(RuntimeServices.op_Addition(string.Empty, shipDataElement.speed.x), " kn");
			text[8].text = RuntimeServices.op_Addition(string.Empty, shipDataElement.speed.y);
			// Steam ships show their steam speed in knots; the rest show twice deadAngle in
			// degrees, so a deadAngle of 30 gives 60°.
			if (shipDataElement.steamSpeed > 0)
			{
				text[9].text = RuntimeServices.op_Addition(RuntimeServices.op_Addition(string.Empty, shipDataElement.steamSpeed), " kn");
			}
			else
			{
				text[9].text = RuntimeServices.op_Addition(RuntimeServices.op_Addition(string.Empty, shipDataElement.deadAngle * 2), "°");
			}

			if (text.Length > 10)
			{
				if ((bool)MultiplayerSession.instance)
				{
					// In multiplayer, the tier of the ship's type is formatted into the row.
					text[10].text = RuntimeServices.op_Addition(string.Empty, Trl.GetFormat("tNetTierInfoFormat", ShipData.tier[(int)ShipData.Get(m.typeID).type].ToString()));
				}
				else
				{
					text[10].text = string.Empty;
				}
			}
		}
		// When the session forbids selecting, every text takes colorNotSelectable and both buttons
		// are shown but disabled, overriding the states set above.
		if (!CanBeSetActiveShip())
		{
			for (int k = 0; k < text.Length; k++)
			{
				text[k].color = colorNotSelectable;
			}
			button[0].SetActive(true);
			button[1].SetActive(true);
			button[0].gameObject.SendMessage("SetEnabled", false);
			button[1].gameObject.SendMessage("SetEnabled", false);
		}
	}

	public virtual bool GetIsActiveShip()
	{
		// In multiplayer the session is asked by ship type and this row's index; in single player
		// the manifest flag is read.
		return (!MultiplayerSession.instance) ? m.activeShip : MultiplayerSession.instance.IsShipSelected(ShipData.Get(m.typeID).type, mIdx);
	}

	public virtual bool CanBeSetActiveShip()
	{
		return !MultiplayerSession.instance || MultiplayerSession.instance.CanShipBeSelectedToMultiplayer();
	}

	public virtual void StayInPort()
	{
		// Refuses to drop the only selected ship when the session allows just one.
		if ((bool)MultiplayerSession.instance && MultiplayerSession.instance.GetSelectedShipsCount() == 1 && MultiplayerSession.instance.GetMaxSelectShipsCount() == 1)
		{
			return;
		}

		SetStayInPort();
	}

	public virtual void SetStayInPort()
	{
		SetIsActiveShip(false);
		Init(parent, m, mIdx);
		UpdateSelectedCount();
	}

	public virtual void SetSail()
	{
		SetIsActiveShip(true);
		// CheckCrew runs before Init, which reads HasSailCrew to set the button states.
		m.CheckCrew();
		Init(parent, m, mIdx);
		UpdateSelectedCount();

		// Once the selected count reaches the maximum, the other rows go to port, so with a
		// maximum of 1, selecting this ship deselects the one chosen before.
		if ((bool)MultiplayerSession.instance && MultiplayerSession.instance.GetSelectedShipsCount() >= MultiplayerSession.instance.GetMaxSelectShipsCount())
		{
			for (int i = 0; i < parent.line.Length; i++)
			{
				Ship_UI_ShipLine line = (Ship_UI_ShipLine)parent.line[i].GetComponent(typeof(Ship_UI_ShipLine));
				if (line != this)
				{
					line.SetStayInPort();
				}
			}
		}
	}

	public virtual void Center()
	{
		ShipControl.SelectShip(m.ship);
	}

	public virtual void SetIsActiveShip(bool active)
	{
		if ((bool)MultiplayerSession.instance)
		{
			MultiplayerSession.instance.SetSelectedShip(active, m, mIdx);
		}
		else
		{
			m.activeShip = active;
		}
	}

	public virtual void Update()
	{
		// time gates how often the background tint is reapplied.
		if (time >= Time.time || m == null)
		{
			return;
		}
		time = (int)(Time.time + 0.2f);
		Color color = new Color(1f, 1f, 1f, 1f);
		// Rows whose ship is not the controlled one get a muted background.
		if (m.ship != ShipControl.GetShip())
		{
			color = new Color(0.84f, 0.82f, 0.78f, 1f);
		}
		if ((bool)bkg) bkg.material.SetColor("_Color", color);
	}

	public virtual void UpdateSelectedCount()
	{
		// Updates only when a session, a label and a game instance all exist.
		if ((bool)MultiplayerSession.instance && (bool)textMultiplayerCount && (bool)MultiplayerGame.instance)
		{
			textMultiplayerCount.text = RuntimeServices.op_Addition(RuntimeServices.op_Addition(Trl.Get("tNetSelectedShipsCountLabel"), " "), MultiplayerGame.instance.GetLocalPlayerSelectedShipsCount());
		}
	}
}

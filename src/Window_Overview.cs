/*
 * Builds a summary table of the player's bases as parallel text columns: base names, ships,
 * buildings and six production columns, one per cargo index. It is rebuilt every time the window
 * is enabled. Areas from 0 through maxBaseArea that have a location each get a row. For each row
 * it scans the whole manifest, counting ships and buildings in that area and adding up building
 * production by cargo. Every column gets the same number of lines per row, so rows stay aligned.
 * Footer rows add ships in towns, totals, crew payment and found hidden ports.
 */
using System;
using UnityEngine;

[Serializable]
public class Window_Overview : MonoBehaviour
{
	public TextMesh text;
	public TextMesh text2;
	public TextMesh text3;
	public TextMesh text4;
	public TextMesh[] prod;

	public virtual void OnEnable()
	{
		PrintOverview();
	}

	public virtual void PrintOverview()
	{
		Manifest[] man = Player.manifest;
		// Each header is followed by blank lines so the rows start at the same height in every
		// column.
		text.text = Trl.Get("tBaseName") + "\n\n\n";
		text2.text = Trl.Get("tProductionPerWeek") + "\n\n\n";
		text3.text = Trl.Get("tShips") + "\n\n\n";
		text4.text = Trl.Get("tBuildings") + "\n\n\n";
		// Six cargo indices, matching the six prod columns.
		int[] production = new int[6];
		int[] productionTotal = new int[6];
		int sum = 0;
		int buildingsTotal = 0;
		int cargoIdx = 0;
		for (; cargoIdx < 6; cargoIdx++)
		{
			prod[cargoIdx].text = string.Empty;
		}
		cargoIdx = 0;
		for (; cargoIdx < 6; cargoIdx++)
		{
			productionTotal[cargoIdx] = 0;
		}
		// Inclusive bound; areas with no location produce no row.
		for (int i = 0; i <= Player.maxBaseArea; i++)
		{
			Location location = Map.GetLocation(i);
			if ((bool)location)
			{
				// The current area is marked with a leading asterisk.
				if (Player.area == i)
				{
					text.text += "* " + location.lName + "\n";
				}
				else
				{
					text.text = text.text + location.lName + "\n";
				}
				int buildings = 0;
				int ships = 0;
				cargoIdx = 0;
				for (; cargoIdx < 6; cargoIdx++)
				{
					production[cargoIdx] = 0;
				}
				for (int j = 0; j < man.Length; j++)
				{
					if (man[j].area == i)
					{
						// Ships count toward the row but skip the production sum.
						if (man[j].IsShip())
						{
							ships++;
							sum++;
							continue;
						}
						buildings++;
						buildingsTotal++;
						cargoIdx = 0;
						for (; cargoIdx < 6; cargoIdx++)
						{
							production[cargoIdx] += BData.ProdAmountOfType(man[j], cargoIdx);
						}
					}
				}
				cargoIdx = 0;
				for (; cargoIdx < 6; cargoIdx++)
				{
					prod[cargoIdx].text += production[cargoIdx] + "\n";
					productionTotal[cargoIdx] += production[cargoIdx];
				}
				// This column holds only its header, so it gets a blank line per row to stay
				// aligned.
				text2.text += "\n";
				text4.text = text4.text + buildings + "\n";
				text3.text = text3.text + ships + "\n";
			}
		}
		cargoIdx = 0;
		for (; cargoIdx < 6; cargoIdx++)
		{
			// Blank production line for the ships-in-towns row.
			prod[cargoIdx].text += "\n";
		}
		text2.text += "\n";
		text4.text += "\n";
		text.text = text.text + Trl.Get("tShipsInTowns") + "\n";
		text3.text = text3.text + Player.ShipsInTownsCount() + "\n";
		text.text += "_____________________________________________________________\n";
		text.text = text.text + Trl.Get("tSum") + ":\n";
		// Totals row; the ship total comes from Player, not from the per-base counts.
		text4.text = text4.text + "\n" + buildingsTotal + "\n";
		text3.text = text3.text + "\n" + Player.TotalShipsCount() + "\n";
		cargoIdx = 0;
		for (; cargoIdx < 6; cargoIdx++)
		{
			prod[cargoIdx].text = prod[cargoIdx].text + "\n" + productionTotal[cargoIdx] + "\n";
		}
		text.text = text.text + "\n" + Trl.Get("tCrewPaymentPerWeek") + " " + Player.GetCrewPayment();
		text.text = text.text + "\n" + Trl.Get("tFountHiddenPorts") + " " + Player.TownsFound() + " / " + Map.hiddenTownsCount;
	}

	public virtual void Main()
	{
	}
}

/*
 * Serializable record of a ship's id, type, premium flag and name.
 */
using System;

[Serializable]
public class ShipBookItem
{
	public int id;

	public eShipType type;

	public bool premium;

	public string name;
}

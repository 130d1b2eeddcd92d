/*
 * Serializable data holding a name, a type ID and an add flag.
 */
using UnityEngine;
 
[System.Serializable]
public class TestingShipInfo{

	public string name;
	public int typeID;
	public bool add;
    
}

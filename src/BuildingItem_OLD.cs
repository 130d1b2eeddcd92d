/*
 * Serializable holder linking a GameObject with its building type and manifest.
 */
using UnityEngine;

[System.Serializable]
public class BuildingItem_OLD {
public GameObject obj;
public eBuilding type;
public Manifest m;
}

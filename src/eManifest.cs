/*
 * Whether a manifest belongs to a building or a ship.
 */
using UnityEngine;

[System.Serializable]
public enum eManifest { building, ship }

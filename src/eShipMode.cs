/*
 * Ship control modes: sailing, guns or cargo.
 */
using UnityEngine;

[System.Serializable]
public enum eShipMode { sail, guns, cargo }

/*
 * Rig heights from deck (0) up to the fourth level, in ascending order.
 */
using UnityEngine;

[System.Serializable]
public enum RigLevel{deck,first,second,third,fourth}

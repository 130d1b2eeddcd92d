/*
 * Health pools: hull, sail, crew, bow, expl and doubleHull.
 */
using UnityEngine;

[System.Serializable]
public enum hpType { hull, sail, crew, bow, expl , doubleHull }

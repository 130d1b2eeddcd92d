/*
 * The three ship parts that can be repainted: hull, rig and sails.
 */
using UnityEngine;

[System.Serializable]
public enum RepaintColorType{ Hull, Rig, Sails }

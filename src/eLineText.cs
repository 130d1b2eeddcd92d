/*
 * Line slots for ship details: name, type, hull, sails, crew, guns, cargo.
 */
using UnityEngine;

[System.Serializable]
public enum eLineText { name, type, hull, sails, crew, guns, cargo }

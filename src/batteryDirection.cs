/*
 * Four firing sides of a gun battery: right, left, front and back.
 */
using UnityEngine;

[System.Serializable]
public enum batteryDirection { right, left, front, back }

/*
 * Plain holder of four text fields for one session row.
 */
using UnityEngine;
using System;

[System.Serializable]
public class MultiplayerManualSessionLine : MonoBehaviour
{
	public TextMesh host;
	public TextMesh gameType;
	public TextMesh playerCount;
	public TextMesh shipType;
}

/*
 * Counts how many enabled components lock the input keys or the camera, using two static counters
 * shared by every instance. Each lock holds while its counter is above zero. A component adds to
 * its chosen counters on enable and subtracts on disable, so overlapping locks release only when
 * the last holder is disabled.
 */
using System;
using UnityEngine;
using UnityScript.Lang;

[Serializable]
public class LockGameInput : MonoBehaviour {
	public bool lockInputKeys = true;
	public bool lockCamera = true;

	[NonSerialized]
	protected static int lockedInputKeysCounter;

	[NonSerialized]
	protected static int lockedCameraCounter;

	public static bool IsLockedInputKeys(){
		return lockedInputKeysCounter > 0;
	}

	public static bool IsLockedCamera(){
		return lockedCameraCounter > 0;
	}

	public virtual void OnEnable(){
		if( lockInputKeys ) lockedInputKeysCounter++;
		if( lockCamera ) lockedCameraCounter++;
	}

	public virtual void OnDisable(){
		if( lockInputKeys ){
			lockedInputKeysCounter--;
			// A count below zero is reset to zero and logged. Both flags are read again here, so
			// they must match the values seen at enable.
			if( lockedInputKeysCounter < 0 ){
				lockedInputKeysCounter = 0;
				Debug.LogError("lockedInputKeysCounter - Something wrong");
			}
		}
		if( lockCamera ){
			lockedCameraCounter--;
			if( lockedCameraCounter < 0 ){
				lockedCameraCounter = 0;
				Debug.LogError("lockedCameraCounter - Something wrong");
			}
		}
	}
}

/*
 * Turns this object every frame to face the position of CameraMovement.t.
 */
using System;
using UnityEngine;
using UnityScript.Lang;

[Serializable]
public class LookAtCamera : MonoBehaviour {
	public virtual void Update(){
		this.transform.LookAt( CameraMovement.t.position );
	}
}

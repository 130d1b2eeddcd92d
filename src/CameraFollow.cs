/*
 * Orbit camera that follows a target. Pinch or wheel input zooms by scaling the rig, and dragging
 * turns yaw and pitch. After each turn, UpdateDir snaps the view to the nearest world axis and
 * sends it to the target as an UpdateDir message.
 */
using UnityEngine;

[System.Serializable]
public class CameraFollow : MonoBehaviour
{

	public Transform target;

	private Vector3 dir;

	private Vector3 offset;

	public float zoom;

	public CameraFollow()
	{
		zoom = 1f;
		// The camera pivot sits 4 units above the target.
		offset = Vector3.up * 4f;
	}

	public virtual void Start()
	{
		this.transform.position = target.position + offset;
		var v = this.transform.localEulerAngles;
		v.x = 40;
		this.transform.localEulerAngles = v;
		UpdateDir();
	}

	public virtual void Update()
	{
		if (MUI_Input.zoom)
		{
			// Zoom is applied as the rig's scale, clamped to 1–3, so a child camera moves further
			// out as it grows.
			zoom = Mathf.Clamp(zoom - MUI_Input.zoomVal, 1, 3);
			transform.localScale = new Vector3(zoom, zoom, zoom);
		}
		
		if (MUI_Input.drag)
		{
			Vector2 v = MUI_Input.vDrag;
			// Dividing by screen height makes turn speed the same at any resolution.
			float horizontalSpeed = 150f / Screen.height;
			float verticalSpeed = 100f / Screen.height;
			transform.Rotate(0, v.x * horizontalSpeed, 0, Space.World);

			var angles = this.transform.localEulerAngles;
			// Pitch stays between 10 and 60 degrees.
			angles.x = Mathf.Clamp(this.transform.localEulerAngles.x - v.y * verticalSpeed, 10, 60);
			this.transform.localEulerAngles = angles;
			
			UpdateDir();
		}
		
		//Update position
		transform.position = Vector3.Lerp(transform.position, target.position + offset, Time.deltaTime * 3);
	}
	
	/// <summary>
	/// Finds best ortographic direction and sends it to target
	/// </summary>
	public virtual void UpdateDir()
	{
		Vector3 forward = transform.forward;
		forward.y = 0;
		forward = forward.normalized;
		
		// 0.71 is about cos 45°, so the view within 45° of ±X snaps to that axis. Any other view
		// picks ±Z by which way the camera's right points.
		float dot = Vector3.Dot(forward, new Vector3(1, 0, 0));
		if (dot > 0.71f)
			dir = new Vector3(1, 0, 0);
		else if (dot < -0.71f)
			dir = new Vector3(-1, 0, 0);
		else if (Vector3.Dot(transform.right, new Vector3(1, 0, 0)) > 0)
			dir = new Vector3(0, 0, 1);
		else
			dir = new Vector3(0, 0, -1);
		
		target.gameObject.SendMessage("UpdateDir", dir);
	}
}

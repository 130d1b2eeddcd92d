using UnityEngine;

/// <summary>
/// Pointer input of the UI camera, read each frame: the UI object under the pointer (held while
/// pressed, it gets "Down" and "Up"), the hit point, dragging with the button held (vDrag = pointer
/// movement this frame in pixels) and two-finger zoom.
/// </summary>
[System.Serializable]
public class MUI_Input : MonoBehaviour
{
	public static GameObject MUIObject;
	public static Vector3 hitPointMUI;
	public static bool drag;
	public static Vector2 vDrag;
	public static bool zoom;
	// Pinch change this frame, in screen heights (positive when the fingers move apart).
	public static float zoomVal;

	// The UI camera; the Camera on this object, or the main camera, when not set.
	public Camera cam;
	// Pointer movement in pixels before a press becomes a drag.
	public float dragThreshold = 8;

	bool wasDown;
	Vector2 pressPos;
	Vector2 lastPos;
	float lastPinch;

	public virtual void Awake()
	{
		if (!cam)
			cam = (Camera)GetComponent(typeof(Camera));
	}

	public virtual void Update()
	{
		Camera c = cam ? cam : Camera.main;
		Vector2 pos = Input.mousePosition;
		bool down = Input.GetMouseButton(0);

		GameObject under = null;
		if (c)
		{
			Ray ray = c.ScreenPointToRay(Input.mousePosition);
			RaycastHit hit;
			if (Physics.Raycast(ray, out hit, 1000f))
			{
				under = hit.collider.gameObject;
				hitPointMUI = hit.point;
			}
			else
				hitPointMUI = ray.origin;
		}

		vDrag = new Vector2(0, 0);
		if (down && !wasDown)
		{
			pressPos = pos;
			drag = false;
			MUIObject = under;
			if (MUIObject)
				MUIObject.SendMessage("Down", SendMessageOptions.DontRequireReceiver);
		}
		else if (down)
		{
			vDrag = pos - lastPos;
			if (!drag && (pos - pressPos).magnitude > dragThreshold)
				drag = true;
		}
		else
		{
			if (wasDown && MUIObject)
				MUIObject.SendMessage("Up", SendMessageOptions.DontRequireReceiver);
			drag = false;
			MUIObject = under;
		}
		wasDown = down;
		lastPos = pos;

		zoom = false;
		zoomVal = 0;
		if (Input.touchCount == 2)
		{
			float pinch = (Input.GetTouch(0).position - Input.GetTouch(1).position).magnitude;
			if (lastPinch > 0 && Screen.height > 0)
			{
				zoom = true;
				zoomVal = (pinch - lastPinch) / Screen.height;
			}
			lastPinch = pinch;
		}
		else
			lastPinch = 0;
	}
}

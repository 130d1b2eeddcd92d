/*
 * Turns an on-screen wheel and sends its angle to the player's ship as stern input. Each frame,
 * unless input is locked or the player is in a base or town, the angle comes from one source. That
 * source is a toggled hold-left or hold-right state, the accelerometer, or dragging the wheel by
 * touch or mouse plus steering keys. When released, the angle eases back to zero. The angle stays
 * within plus or minus maxAngle.
 */
using UnityEngine;

[System.Serializable]
public class koloSterowe : MonoBehaviour {
	public Camera	pCamera;
	public Transform	kolo;
	public Vector3	point;
	public Vector3	startPoint;
	public bool		drag;
	public float	angle;
	public bool		hasPoint;
	public float	maxAngle = 90.0f;
	public Material	matGreenArrow;
	public Material	matGrayArrow;
	public Renderer[] arrows;
	private bool	right;
	private bool	left;
    
	public virtual void Start () {
		point = transform.position + Vector3.up;
	}
    
	public virtual void KeepRight() {
		// Pressing either hold while one is active clears both, so switching from left to right
		// takes two presses.
		if( right || left ) {
			left = false;
			right = false;
		}
		else right = true;
		UpdateMaterials();
	}
    
	public virtual void KeepLeft() {
		if( right || left ) {
			left = false;
			right = false;
		}
		else left = true;
		UpdateMaterials();
	}
    
	public virtual void UpdateMaterials() {
		// arrows[1] shows the right hold and arrows[0] the left, so at least two renderers are
		// needed.
		if( right ) arrows[1].material = matGreenArrow; else arrows[1].material = matGrayArrow;
		if( left ) arrows[0].material = matGreenArrow; else arrows[0].material = matGrayArrow;
	}
    
	public virtual void Update () {
		bool useAccelerometer = MUI_data.Get(eCheck.useAccelerometer);
		if( !LockGameInput.IsLockedInputKeys() && !Player.IsInBaseOrTown() ) {
			// Precedence is right hold, left hold, accelerometer, then touch and keys. The
			// accelerometer scales tilt x by 4 and the sensitivity, clamped to plus or minus 1,
			// e.g. 0.1 at sensitivity 1 targets -36 degrees when maxAngle is 90.
			if(right)
				// keep steer right
				angle = Mathf.Lerp(angle,-maxAngle, Time.deltaTime * 5);
			else if( left )
				angle = Mathf.Lerp(angle,maxAngle, Time.deltaTime*5);
			else if( useAccelerometer )
				angle = Mathf.Lerp(angle,(-maxAngle*Mathf.Clamp(Input.acceleration.x*4*MUI_data.GetAccelerometerSensitivity(),-1,1)), Time.deltaTime * 2);
			else {
				// touch position
				FindPoint();
				if( hasPoint ) {
					// The first frame of a drag only records the start point, so the wheel does
					// not jump.
					if( !drag ) {
						startPoint = point;
						drag = true;
					}
					else {
						Vector3 dir1 = startPoint - transform.position;
						Vector3 dir2 = point - transform.position;
						// The sign of the cross product's z decides the turn direction. Advancing
						// startPoint each frame makes only the new rotation count.
						if( Vector3.Cross(dir1,dir2).z > 0 )
							angle = Mathf.Min( angle + Vector3.Angle(dir1, dir2), maxAngle );
						else
							angle = Mathf.Max( angle - Vector3.Angle(dir1, dir2), -maxAngle );
						startPoint = point;
					}
				} else
					drag = false;
				// steering arrows or A D
				if (KeyboardShortcuts.GetKey(KbdShortcut.SteerLeft)){
					// The keys turn the wheel 80 degrees per second and set drag so it does not
					// ease back.
					angle = Mathf.Min( angle + 80 * Time.deltaTime, maxAngle );
					drag = true;						
				}
				if (KeyboardShortcuts.GetKey(KbdShortcut.SteerRight)){
					angle = Mathf.Max( angle - 80 * Time.deltaTime, -maxAngle  );
					drag = true;
				}
				// With no drag and no key held, the angle eases toward zero.
				if( !drag )
					angle = Mathf.Lerp(angle,0,Time.deltaTime*3);
			}
			// The ship receives -angle/2.25, e.g. a full 90 degrees gives -40.
			Vector3 euler = kolo.localEulerAngles;
			euler.z = angle;
			kolo.localEulerAngles = euler;
			// przypisanie kierunku
			if( ShipControl.GetShip() )
				ShipControl.GetShip().SetStern( -angle / 2.25f );
		}
	}

	public virtual void FindPoint() {
		hasPoint = false;
		// Touches are checked first; the mouse is used only when no touch hits the wheel.
		for( int i = 0; i < Input.touchCount; i++ ) {
			if( CastRay( Input.GetTouch(i).position ) )
				return;
		}
		if( Input.GetMouseButton(0) )
			CastRay((Vector2)Input.mousePosition);
	}
	public virtual bool CastRay( Vector2 pos ) {
		Ray ray = pCamera.ScreenPointToRay(pos);
		RaycastHit hit = new RaycastHit();
		// Only hits within 10 units on the wheel's own collider count.
		if( Physics.Raycast( ray, out hit, 10.0f ) && hit.collider.gameObject==kolo.gameObject ) {
			point = hit.point;
			hasPoint = true;
			return true;
		}
        return false;
	}
}

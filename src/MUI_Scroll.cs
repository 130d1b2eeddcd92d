using UnityEngine;

/// <summary>
/// Scrolled content (its transform is the content; its scale is the zoom). The view centre is the
/// origin of the content's parent.
/// </summary>
[System.Serializable]
public class MUI_Scroll : MonoBehaviour
{
	/// <summary>
	/// Moves the content so that the point at (x, y) from the view centre comes to the centre.
	/// </summary>
	public virtual void ScrollTo(float x, float y)
	{
		Vector3 p = transform.localPosition;
		p.x -= x;
		p.y -= y;
		transform.localPosition = p;
	}
}

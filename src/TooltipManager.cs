/*
 * Shows a tooltip for the MUI object under the pointer once the pointer has rested there for
 * showDelay seconds. LateUpdate hides the tooltip when there is no mouse, tooltips are disabled or
 * nothing is under the pointer. It restarts the delay when the target changes or the pointer moves
 * more than 5 pixels. GetTooltipUnderMouse records the hit point, and ShowTooltip uses it to size
 * the background to the text and keep the box inside the two anchors.
 */
using UnityEngine;

[System.Serializable]
public partial class TooltipManager : MonoBehaviour
{

	public GameObject tooltipObject;
	public GameObject tooltipBkg;
	public TextMesh tooltipText;
	/// <summary>
	/// Measured in unscaled time, so tooltips still appear while the game is paused.
	/// </summary>
	public float showDelay;

	public GameObject upperLeftAnchor;
	public GameObject lowerRightAnchor;

	Vector2 lastMousePos;
	TooltipText currentTarget;
	float startDelayTime;
	Vector3 hitTargetPoint;

	// Use this for initialization
	public void Start()
	{
		tooltipObject.SetActive(false);
	}
	
	// Update is called once per frame
	public void LateUpdate()
	{
		if (!Platform.mouseAvailable || !MUI_data.Get(eCheck.enableTooltips))
		{
			if (tooltipObject.activeSelf)
				tooltipObject.SetActive (false);
			return;
        }
		
		TooltipText target = GetTooltipUnderMouse();

		if (!target)
		{
			if (tooltipObject.activeSelf)
				tooltipObject.SetActive(false);
			currentTarget = null;
			return;
		}
		else if (target != currentTarget)
		{
			if (tooltipObject.activeSelf)
				tooltipObject.SetActive(false);
			currentTarget = null;
		}

		// While a tooltip is visible, moving the pointer only restarts the timer; the tooltip
		// stays where it is.
		if (!currentTarget || (lastMousePos - (Vector2)(Input.mousePosition)).magnitude > 5)
		{
			currentTarget = target;
			startDelayTime = Time.unscaledTime;
			lastMousePos = Input.mousePosition;
		}

		if (!tooltipObject.activeSelf && Time.unscaledTime - startDelayTime > showDelay)
			ShowTooltip(currentTarget, hitTargetPoint);

	}

	public void ShowTooltip(TooltipText target, Vector3 pos)
    {
        tooltipObject.SetActive(true);
		// Reset to scale 1 before measuring, so the text bounds are taken unscaled; the UI scale
		// is applied at the next scale step.
		tooltipObject.transform.localScale = new Vector3(1, 1, 1);

		string newText = Trl.Get(target.text);
		if (target.kbdShortcut != KbdShortcut.None)
			newText += "\n" + Trl.GetFormat("tShortcutLabelFormat", KeyboardShortcuts.GetKeyName(target.kbdShortcut));
			
		
        tooltipText.text = newText;
        Vector3 tSize = tooltipText.renderer.bounds.size;
        // The background is the text size plus 0.5 in width and 0.2 in height.
        tooltipBkg.transform.localScale = new Vector3(tSize.x + 0.5f, tSize.y + 0.2f, 1);
        tooltipBkg.SendMessage("Calculate");

		tooltipObject.transform.localScale = tooltipObject.transform.localScale * MUI_data.scale;

        pos.z -= 2;

        // Shifting by half the box size puts its top-left corner at the hit point. For example,
        // text 3 wide at scale 1 moves the centre 1.75 to the right.
        pos.x += (tSize.x + 0.5f) * MUI_data.scale / 2;
        pos.y -= (tSize.y + 0.2f) * MUI_data.scale / 2;

        // The left and top clamps run first, so a box larger than the anchor area ends up held by
        // the right and bottom edges.
        if (pos.x - (tSize.x + 0.5f) * MUI_data.scale / 2 < upperLeftAnchor.transform.position.x) pos.x = upperLeftAnchor.transform.position.x + (tSize.x + 0.5f) * MUI_data.scale / 2;
        if (pos.x + (tSize.x + 0.5f) * MUI_data.scale / 2 > lowerRightAnchor.transform.position.x) pos.x = lowerRightAnchor.transform.position.x - (tSize.x + 0.5f) * MUI_data.scale / 2;
        if (pos.y + (tSize.y + 0.2f) * MUI_data.scale / 2 > upperLeftAnchor.transform.position.y) pos.y = upperLeftAnchor.transform.position.y - (tSize.y + 0.2f) * MUI_data.scale / 2;
        if (pos.y - (tSize.y + 0.2f) * MUI_data.scale / 2 < lowerRightAnchor.transform.position.y) pos.y = lowerRightAnchor.transform.position.y + (tSize.y + 0.2f) * MUI_data.scale / 2;

        tooltipObject.transform.position = pos;
    }

	/// <summary>
	/// The tooltip of the UI object under the pointer (MUI_Input), null if none; remembers the hit point.
	/// </summary>
	public TooltipText GetTooltipUnderMouse()
	{
		GameObject go = MUI_Input.MUIObject;
		if (!go)
			return null;
		// Recorded only when an object is found, so on a miss the previous hit point is kept.
		hitTargetPoint = MUI_Input.hitPointMUI;
		return (TooltipText)go.GetComponent(typeof(TooltipText));
	}
}

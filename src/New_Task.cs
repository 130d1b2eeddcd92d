/*
 * Hides its renderer whenever TaskManager reports an open window, checked every frame.
 */
using UnityEngine;

public class New_Task : MonoBehaviour
{
	public virtual void OnEnable()
	{
		renderer.enabled = !TaskManager.windowOpened;
	}

	public virtual void Update()
	{
		renderer.enabled = !TaskManager.windowOpened;
	}

	public static int shownTask = -1;
}

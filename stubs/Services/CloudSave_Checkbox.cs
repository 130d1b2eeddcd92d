// Stands in for the cloud-save UI's checkbox widget: a click turns it over and sends its new state to its target.
using UnityEngine;

public class CloudSave_Checkbox : MonoBehaviour
{
	public bool isChecked;
	public GameObject target;
	public string function;

	public virtual void Click()
	{
		isChecked = !isChecked;
		if (target && !string.IsNullOrEmpty(function))
			target.SendMessage(function, isChecked);
	}
}

// Stands in for the cloud-save UI's checkbox widget.
using UnityEngine;

public class CloudSave_Checkbox : MonoBehaviour
{
	public bool isChecked;
}

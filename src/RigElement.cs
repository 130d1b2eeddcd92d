/*
 * A component that only tags a rig object with a RigType.
 */
using UnityEngine;

[System.Serializable]
public class RigElement : MonoBehaviour
{
	public RigType type = RigType.other;
}

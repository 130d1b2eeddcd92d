using UnityEngine;

/// <summary>
/// Marks the steering wheel on the deck; Ship.Awake places the lookout head beside it.
/// </summary>
[System.Serializable]
public class SteerWheel : MonoBehaviour
{
}

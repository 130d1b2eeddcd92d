/*
 * Rotates the arrow each frame to show wind relative to the player's ship.
 */
using UnityEngine;

[System.Serializable]
public class Wind_Arrow : MonoBehaviour
{
    public virtual void Update () 
    {
        if (ShipControl.GetShip())
        {
            // Example: wind 90 and ship yaw 0 give z 90.
            float f = -Weather.windAngle+ShipControl.GetShip().transform.eulerAngles.y+180;
            Vector3 v = transform.localEulerAngles;
            v.z = f;
            transform.localEulerAngles = v;
        }
    }
}

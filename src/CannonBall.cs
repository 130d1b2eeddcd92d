/*
 * Flies a cannonball forward, spins sail shot or lets other shot lose damage over time, and on its
 * first trigger contact reports the hit to a Ship_Collision before spawning an explosion and
 * destroying itself. Damage multiplier and firing party come from static fields read in Awake, so
 * the firing code must set them before the ball is instantiated. The last hit's position and
 * direction are left in shared static fields.
 */
using System;
using UnityEngine;

[Serializable]
public class CannonBall : MonoBehaviour
{
    public CannonBall()
    {
        damage = 10;
    }

    public virtual void Awake()
    {
        // The static multiplier is applied once at spawn; for example, base 10 with damageMul 1.5
        // gives 15.
        damage *= damageMul;
        party = fireParty;
    }

    public virtual void Start()
    {
        // Hull shot leaves at speed 100, and every other type at 80.
        if (type == hpType.hull)
            this.rigidbody.velocity = this.transform.forward * 100;
        else
            this.rigidbody.velocity = this.transform.forward * 80;
        if (!CameraMovement.Spyglass())
            this.transform.LookAt(CameraMovement.t);
        if (type == hpType.sail)
        {
            // Sail shot spins at 555 to 998 degrees per second, and Range(0, 2) returns 0 or 1, so
            // the direction is a coin flip.
            rot = UnityEngine.Random.Range(555, 999);
            if (UnityEngine.Random.Range(0, 2) > 0)
                rot *= -1;
        }
    }

    public virtual void Update()
    {
        // Below y = -1 the ball counts as sunk.
        if (!(this.transform.position.y >= -1))
            BumWater();
        // Non-sail damage loses half its current value per second, scaled by frame time; at 0.02 s
        // a frame, 10 becomes 9.9.
        if (type == hpType.sail)
            this.transform.Rotate(0, 0, Time.deltaTime * rot);
        else
            damage -= Time.deltaTime * damage/2;
    }

    public virtual void BumWater()
    {
        var pos = this.transform.position;
        // The splash sits at a fixed height near the surface, not where the ball sank.
        pos.y = 0.3f;
        UnityEngine.Object.Destroy(UnityEngine.Object.Instantiate(waterExpl, pos, Quaternion.identity), 2.9f);
        UnityEngine.Object.Destroy(this.gameObject);
    }

    public virtual void Bum()
    {
        UnityEngine.Object.Destroy(UnityEngine.Object.Instantiate(expl, this.transform.position, Quaternion.identity), 3);
        UnityEngine.Object.Destroy(this.gameObject);
    }

    public virtual void BumSail()
    {
        UnityEngine.Object.Destroy(UnityEngine.Object.Instantiate(sailExpl, this.transform.position, Quaternion.identity), 3);
        UnityEngine.Object.Destroy(this.gameObject);
    }

    public virtual void OnTriggerEnter(Collider other)
    {
        // Only the first trigger contact is handled, even if several colliders touch.
        if (exit)
            return;
        exit = true;
        var c = (other.gameObject.GetComponent(typeof(Ship_Collision)) as Ship_Collision);
        if (c)
        {
            hitPos = this.transform.position;
            hitDir = this.transform.forward;
            c.Hit(damage, type, party);
            // The explosion effect follows the struck part's type, not the ball's type.
            if (c.type == hpType.sail)
                BumSail();
            else
                Bum();
        }
        else
        {
            Bum();
        }
    }

    public virtual void Main()
    {
    }

    public hpType type;
    public float damage;
    public GameObject waterExpl;
    public GameObject expl;
    public GameObject sailExpl;
    private float rot;
    private eParty party;
    [NonSerialized]
    public static UnityEngine.Vector3 hitPos = new UnityEngine.Vector3();
    [NonSerialized]
    public static UnityEngine.Vector3 hitDir = new UnityEngine.Vector3();
    [NonSerialized]
    public static eParty fireParty = new eParty();
    private bool exit = false;
    [NonSerialized]
    public static float damageMul = 1;
}

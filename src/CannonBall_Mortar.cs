/*
 * Launches a mortar shell along its forward axis at speed 45 and keeps its sphere collider off
 * until the shell starts falling. On its first trigger contact afterwards, it reports damage and
 * spawns an explosion. As with the cannonball, it reads a static damage multiplier and firing
 * party at spawn and records the last hit in static fields. Objects without Ship_Collision still
 * receive a Hit message carrying the damage.
 */
using System;
using UnityEngine;

[Serializable]
public class CannonBall_Mortar : MonoBehaviour
{
    public CannonBall_Mortar()
    {
        damage = 10;
    }

    public virtual void Awake()
    {
        // The collider stays off while the shell rises, so it cannot trigger before descending.
        sc.enabled = false;
        // Damage is scaled at spawn but, unlike the cannonball's, never decays in flight.
        damage *= damageMul;
        party = fireParty;
    }

    public virtual void Start()
    {
        // The spawn point is moved 5 units ahead before the velocity is set.
        this.transform.position = this.transform.position + this.transform.forward * 5;
        this.rigidbody.velocity = this.transform.forward * 45;
        this.transform.LookAt(CameraMovement.t);
    }

    public virtual void Update()
    {
        // Once vertical velocity turns negative, the collider is enabled, and this check is then
        // skipped.
        if (!sc.enabled)
            if (!(this.rigidbody.velocity.y >= 0))
                sc.enabled = true;
        if (!(this.transform.position.y >= -1))
            BumWater();
    }

    public virtual void BumWater()
    {
        var pos = this.transform.position;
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
        // Only the first trigger contact counts.
        if (exit)
            return;
        exit = true;
        var c = (other.gameObject.GetComponent(typeof(Ship_Collision)) as Ship_Collision);
        if (c)
        {
            hitPos = this.transform.position;
            hitDir = this.transform.forward;
            c.Hit(damage, type, party);
            if (c.type == hpType.sail)
                BumSail();
            else
                Bum();
        }
        else
        {
            // Other objects get the raw damage by message, and it is ignored when no receiver
            // exists.
            other.gameObject.SendMessage("Hit", damage, SendMessageOptions.DontRequireReceiver);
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
    public SphereCollider sc;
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

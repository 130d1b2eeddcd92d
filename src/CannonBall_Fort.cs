using UnityEngine;

/// <summary>
/// A fort's ball (prefab "Ball_Fort"). Like CannonBall it takes the static fireParty at spawn,
/// flies straight ahead and hits the first ship zone it enters; it sinks below y = -1.
/// </summary>
[System.Serializable]
public class CannonBall_Fort : MonoBehaviour
{
	[System.NonSerialized]
	public static eParty fireParty = eParty.num;

	public float damage = 10;

	public float speed = 100;

	private eParty party;

	private bool exit;

	public virtual void Awake()
	{
		party = fireParty;
	}

	public virtual void Start()
	{
		if (rigidbody)
			rigidbody.velocity = transform.forward * speed;
	}

	public virtual void Update()
	{
		if (transform.position.y < -1)
			Destroy(gameObject);
	}

	public virtual void OnTriggerEnter(Collider other)
	{
		if (exit)
			return;
		exit = true;
		Ship_Collision c = (Ship_Collision)other.gameObject.GetComponent(typeof(Ship_Collision));
		if (c)
		{
			CannonBall.hitPos = transform.position;
			CannonBall.hitDir = transform.forward;
			c.Hit(damage, hpType.hull, party);
		}
		Destroy(gameObject);
	}
}

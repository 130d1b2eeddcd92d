/*
 * A physics die that is thrown from a remembered start position and read once it comes to rest.
 * Init must run first (Start calls it) so that Throw has a position to reset to. Callers then poll
 * IsReady until it returns true and read Result, which maps whichever local axis points up to a
 * face number.
 */
using System;
using UnityEngine;
using UnityScript.Lang;

[System.Serializable]
public class Dice : MonoBehaviour
{
    public Vector3 pos;
    private bool ready;
    private float minFaceUpDot;
    
    public Dice()
    {
        // This is the minimum dot product between a local axis and world up for that axis to count
        // as pointing up; 0.97 allows about 14 degrees of tilt.
        minFaceUpDot = 0.97f;
    }
    
    public virtual void Start()
    {
        Init();
    }
    
    public virtual void Init()
    {
        pos = transform.position;
    }
    
    public virtual void Throw()
    {
        ready = false;
        gameObject.SetActive(true);
        transform.position = pos;
        transform.localEulerAngles = new Vector3(UnityEngine.Random.Range(0, 360), UnityEngine.Random.Range(0, 360), UnityEngine.Random.Range(0, 360));
        rigidbody.velocity = 2 * new Vector3(UnityEngine.Random.Range(-0.4f, 0f), UnityEngine.Random.Range(-3, 3), UnityEngine.Random.Range(5, 6));
    }
    
    public virtual void ThrowBack()
    {
        Throw();
        // Reuses Throw's reset of position and rotation, then overwrites the velocity so its z
        // component points the other way.
        rigidbody.velocity = 2 * new Vector3(UnityEngine.Random.Range(-0.4f, 0f), UnityEngine.Random.Range(-3, 3), UnityEngine.Random.Range(-5, -6));
    }
    
    public virtual void Shake()
    {
        if (gameObject.activeSelf)
        {
            ready = false;
            rigidbody.velocity = new Vector3(UnityEngine.Random.Range(-0.5f, 0.5f), 1, UnityEngine.Random.Range(-0.5f, 0.5f));
        }
    }
    
    public virtual bool IsReady()
    {
        bool result;
        if (ready)
        {
            result = true;
        }
        else
        {
            if (!(rigidbody.velocity.magnitude <= 0.05f))
            {
                result = false;
            }
            else
            {
                // The ready flag is set only on a clear face. A die resting tilted between faces
                // gives 0 here and keeps reporting not ready.
                if (Result() > 0) ready = true;
                result = ready;
            }
        }
        return result;
    }
    
    public virtual int Result()
    {
        float d;
        int result;
        d = Vector3.Dot(transform.up, Vector3.up);
        if (!(d < minFaceUpDot))
        {
            result = 1;
        }
        else
        {
            if (!(d > -minFaceUpDot))
            {
                result = 6;
            }
            else
            {
                d = Vector3.Dot(transform.right, Vector3.up);
                if (!(d < minFaceUpDot))
                {
                    result = 5;
                }
                else
                {
                    if (!(d > -minFaceUpDot))
                    {
                        result = 2;
                    }
                    else
                    {
                        d = Vector3.Dot(transform.forward, Vector3.up);
                        if (d < minFaceUpDot)
                        {
                            // No axis is close enough to vertical, for example when the die leans
                            // on an edge, so 0 means no readable face.
                            result = d > -minFaceUpDot ? 0 : 4;
                        }
                        else
                        {
                            result = 3;
                        }
                    }
                }
            }
        }
        return result;
    }
    
    public virtual void Main()
    {
    }
}

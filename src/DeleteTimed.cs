/*
 * Two components that destroy their own game object on Start. DeleteTimed destroys it after time
 * seconds (default 1). DeleteWhenRulesBelow destroys it at once when the player's game rules
 * version is below rulesVersion (default 1).
 */
using System;
using UnityEngine;
using UnityScript.Lang;

[System.Serializable]
public class DeleteTimed : MonoBehaviour
{
    public float time;
    
    public DeleteTimed()
    {
        time = 1;
    }
    
    public virtual void Start()
    {
        UnityEngine.Object.Destroy(gameObject, time);
    }
    
    public virtual void Main()
    {
    }
}

[System.Serializable]
public class DeleteWhenRulesBelow : MonoBehaviour
{
    public int rulesVersion;
    
    public DeleteWhenRulesBelow()
    {
        rulesVersion = 1;
    }
    
    public virtual void Start()
    {
        if (Player.special.GetGameRulesVersion() < rulesVersion) UnityEngine.Object.Destroy(gameObject);
    }
    
    public virtual void Main()
    {
    }
}

using UnityEngine;

/// <summary>
/// Answer of a GameCondition_* handler: false until a handler sets it to true.
/// </summary>
[System.Serializable]
public class GameConditionResult
{
	public bool result;
}

using UnityEngine;

/// <summary>
/// Kinds of repair reported in a match (UsedRepair packet).
/// </summary>
public static class MultiRepairType
{
	public const int kit = 0;
	public const int woodCraft = 1;
	public const int sailCraft = 2;
}

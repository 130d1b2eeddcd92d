/*
 * Picks an adjective and a noun independently with Random.Range, whose int upper bound is
 * exclusive, giving 144 possible names with repeats allowed.
 */
using UnityEngine;

/// <summary>
/// Random ship names such as "Swift Dolphin".
/// </summary>
public static class NameGenerator
{
	private static string[] n1 = { "Swift", "Black", "Golden", "Silver", "Red", "Royal", "Lucky", "Brave", "Wild", "Grey", "Proud", "Sea" };
	private static string[] n2 = { "Dolphin", "Gull", "Falcon", "Mermaid", "Star", "Wind", "Hawk", "Lady", "Wave", "Fortune", "Rose", "Serpent" };

	public static string Get()
	{
		return n1[Random.Range(0, n1.Length)] + " " + n2[Random.Range(0, n2.Length)];
	}
}

/*
 * Builds a location name from an area number by pairing one word from each of two lists.
 */
using System;
using UnityEngine;

[Serializable]
public class LocationNameGenerator : MonoBehaviour
{
	/// <summary>
	/// Holds 34 first words.
	/// </summary>
	public static string[] n1 = new string[]
	{
		"Dark",
		"Pirate's",
		"Cursed",
		"Smuggler's",
		"Dead",
		"King's",
		"Shark's",
		"Mermaid's",
		"Corsair's",
		"Buccaneer",
		"Privateers'",
		"Dead Man's",
		"Jolly Roger's",
		"Devil's",
		"Crimson",
		"Bloody",
		"Cutthroats'",
		"Turtle",
		"Davy Jones's",
		"Prince's",
		"Crooked",
		"Blue",
		"Lucifer",
		"Angel",
		"St. Mary's",
		"Dolphin's",
		"St. Bartholomew's",
		"Barracuda",
		"Tortoise",
		"Hammerhead's",
		"Marlin",
		"Hangman's",
		"Orca",
		"Saber"
	};

	/// <summary>
	/// Holds 25 second words; with 34 first words, the pairs repeat every 850 values.
	/// </summary>
	public static string[] n2 = new string[]
	{
		"Beach",
		"Island",
		"Reef",
		"Passage",
		"Cape",
		"Shore",
		"Atoll",
		"Haven",
		"Refuge",
		"Retreat",
		"Coast",
		"Archipelago",
		"Channel",
		"Lagoon",
		"Depths",
		"Cay",
		"Bay",
		"Gulf",
		"Shoal",
		"Shallows",
		"Cove",
		"Strait",
		"Isle",
		"Narrows",
		"Islet"
	};

	public static string Get(int i)
	{
		// Both indices come from the same i: 40 gives entries 6 and 15, "Shark's Cay". i must not
		// be negative.
		int first = i % LocationNameGenerator.n1.Length;
		int second = i % LocationNameGenerator.n2.Length;
		return LocationNameGenerator.n1[first] + " " + LocationNameGenerator.n2[second];
	}
}

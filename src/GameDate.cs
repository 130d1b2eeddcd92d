using System;

/// <summary>
/// The in-game calendar: Player.day counts days from 1 January 1768.
/// </summary>
public static class GameDate
{
	public static int day = 1;
	public static int month = 1;
	public static int year = 1768;

	public static void Init()
	{
		DateTime d = new DateTime(1768, 1, 1).AddDays(Player.day);
		day = d.Day;
		month = d.Month;
		year = d.Year;
	}
}

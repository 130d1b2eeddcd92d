/// <summary>
/// Crew hiring state: Reset makes the crew window roll a fresh pool of sailors on its next opening.
/// </summary>
public static class CrewManager
{
	public static void Reset()
	{
		Window_Crew.area = -1;
	}
}

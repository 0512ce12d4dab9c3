/// <summary>
/// Empty class that has only a parameterless constructor and no members.
/// </summary>
public class StatsCollection
{
	public StatsCollection()
	{
	}

	
}

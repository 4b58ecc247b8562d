/// <summary>
/// Result of a creature move test: hit when something blocks, and the blocking creature if it was
/// one.
/// </summary>
public class ObstacleInfo
{
	public bool hit;
	public Creature creature;

	public override string ToString()
	{
		return !hit ? "free" : creature ? "blocked by " + creature.LabelThe() : "blocked by wall";
	}
}

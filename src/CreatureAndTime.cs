/// <summary>
/// A creature with the game time it acts at and the time step that just passed.
/// </summary>
public class CreatureAndTime
{
	public Creature creature;
	public float time;
	public float deltaT;
}

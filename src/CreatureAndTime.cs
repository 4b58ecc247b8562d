/// <summary>
/// A creature and the time step that just passed.
/// </summary>
public class CreatureAndTime
{
	public Creature creature;
	public float deltaT;
}

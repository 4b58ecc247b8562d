/// <summary>
/// A candidate link between two rooms: a is left of or above b. Links are tried in order of
/// weight, lowest first.
/// </summary>
public class RoomConnection
{
	public Room a;
	public Room b;
	public float weight;
	public bool horizontal;
	public bool used;

	public RoomConnection(Room a, Room b, float weight)
	{
		this.a = a;
		this.b = b;
		this.weight = weight;
	}
}

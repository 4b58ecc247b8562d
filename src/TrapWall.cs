/// <summary>
/// A wall of traps. The first one among the special walls also lists every trap the dungeon can
/// place, each with the depths it may appear at.
/// </summary>
public class TrapWall : SpecialWalls
{
	public TrapSpec[] traps = new TrapSpec[0];
}

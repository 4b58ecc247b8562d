/// <summary>
/// Physics layer masks. Walls and floors are on layer 9 and doors on 10 (DungeonParts builds them
/// there); creature hit boxes 8 and 14, loose items 19, barriers 18 and reflecting parts 24. The
/// creature, item and 1&lt;&lt;18 masks are added together by callers, so they must not overlap.
/// </summary>
public static class Layers
{
	public const int Wall = 9;
	public const int Door = 10;
	public const int AllWalls = (1 << Wall) | (1 << Door);
	public const int AllCreatures = (1 << 8) | (1 << 14) | (1 << 24);
	public const int AllItems = 1 << 19;
	public const int AllBarriers = (1 << 18) | (1 << 24);
}

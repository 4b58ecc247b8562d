/// <summary>
/// finished turns true when the player first enters a room other than the start room (Room.PlayerEnter):
/// until then generation spreads over frames so the start room keeps animating.
/// </summary>
public static class StartRoom
{
	public static bool finished;
}

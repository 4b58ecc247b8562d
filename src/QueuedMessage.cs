/// <summary>
/// A message dialog waiting until no other dialog is open.
/// </summary>
public class QueuedMessage {
	public string title;
	public string text;
	public Creature creature;
}

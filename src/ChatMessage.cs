/// <summary>
/// One line of the co-op chat log.
/// </summary>
public class ChatMessage {
	public string sender;
	public string text;
}

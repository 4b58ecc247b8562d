/// <summary>
/// A tutorial hint waiting to be shown. key names the input or bar button it teaches, if any, and
/// where says which button or screen area to use.
/// </summary>
public class TutorialInfo {
	public string text;
	public GameInputKey key;
	public string where;
}

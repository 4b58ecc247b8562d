/// <summary>
/// One wish of the Guild Wish Council. Its rank is registered + up - down.
/// </summary>
public class WishInfo
{
	public string key;
	public bool mine;
	public bool myUp;
	public bool myDown;
	public string character;
	public string type;
	public string date;
	public string wish;
	public int registered;
	public int up;
	public int down;
}

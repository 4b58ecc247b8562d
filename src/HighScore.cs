/// <summary>
/// One row of a score table. On a failed request the only row carries the error in character.
/// </summary>
public class HighScore
{
	public int score;
	public string character;
	public int level;
	public string race;
	public int depth;
	public string end;
	/// <summary>
	/// The player's server id, sent back as "user=" to fetch that player's own scores.
	/// </summary>
	public string user;
}

using System;

/// <summary>
/// Header of one saved game, read from the first lines of its slot by Dungeon.SavedGames.
/// </summary>
public class GameInfo
{
	/// <summary>
	/// Save slot 0 to 2, as in "Save" + id.
	/// </summary>
	public int id;
	public int version;
	public int seed;
	public GameMode gameMode;
	public string build;
	public string name;
	public string info;
	public DateTime timeStamp;
	public float time;
	public int depth;
}

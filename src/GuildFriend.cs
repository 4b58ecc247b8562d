/// <summary>
/// One entry of the guild friend list, matched to the server's list by emailhash.
/// </summary>
public class GuildFriend
{
	public string nick;
	public string emailhash;
	public bool member;
	public bool memberPending;
	/// <summary>
	/// 0 when the friend has no open game invite.
	/// </summary>
	public int invitegameseed;
	public int invitesaveversion;
	/// <summary>
	/// "invited" or "served".
	/// </summary>
	public string invitestatus;
	public GameMode invitetype;
}

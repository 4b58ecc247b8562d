using System;

/// <summary>
/// The answer to the guild server's "userinfo" request: a TextTree "UserInfo" that holds "error"
/// when the server refused the account.
/// </summary>
public class UserServerInfo
{
	public bool busy;
	public string error;

	/// <summary>
	/// Throws when the reply holds no UserInfo tree; the caller reports that as a parse error.
	/// </summary>
	public virtual void Deserialize(TextTree root)
	{
		TextTree info = root.Subtree("UserInfo");
		if (info == null)
			throw new FormatException("No UserInfo in the server reply");
		error = info.GetString("error", null);
	}
}

/*
 * Names the game's menu screens as serializable enum values, from None through Credits. Unity
 * stores enum fields by their integer value.
 */
using UnityEngine;

[System.Serializable]
public enum Menu
{ 
    /// <summary>
    /// None is zero, the default for an unset field. Inserting or reordering entries shifts every
    /// later value.
    /// </summary>
    None,
    Main,
    Starting,
    Loading,
    Help,
    Options,
	OptionsVideo,
	OptionsAudio,
	OptionsGame,
	OptionsControls,
	ShowPreviewLevel,
	News,
	QuitConfirm,
	ChooseGame,
	Multiplayer,
	MultiplayerSetup,
	Error,
	DeleteGame,
	VersionError,
	SendGame,
	BugReport,
	Networking,
	AdvancedNetworkSetup,
	Achievements,
	HighScores,
	GuildHighScores,
	GuildFriendHighScores,
	UserHighScores,
	GuildHall,
	GuildNews,
	GuildWishCouncil,
	GuildFriends,
	AddFriend,
	EditFriend,
	FriendInteractLive,
	JoinGuild,
	JoinGuildFriend,
	JoinGuildFromWazCreature,
	Store,
	StoreHistory,
	PayToProceed,
	Purchasing,
	CDKey,
	WaitingForPaypal,
	EnterGuildInfo,
	EnterGuildInfoFromWazCreature,
	Credits
}

// Online and meta jobs: scores, achievements, the guild's login and payment gates, store, CD key, server.
using UnityEngine;
using Xunit;

public class OnlineTests
{
	[Fact]
	public void TheServerVersionCheckLetsTheMenusDraw()
	{
		// Play.Start stops at the menus without starting a game, and Play must be drawn as an
		// enabled button.
		Play.Start();
		Assert.Equal(ServerVersion.Stable, WI.serverVersion);
		Assert.Contains("[Button] Play", Play.Screen());
		Play.NoErrors();
	}

	[Fact]
	public void HighScoresListTheLocalGameAndFetchTheServersList()
	{
		Play.NewGame("knight");
		// Giving up ends the game, so it enters the local high scores; the server's list must also
		// arrive with no entry beginning with Error.
		Play.Do("key Escape", "click Give Up", "frames 3", "click Quit", "frames 20", "click No", "frames 20", "click Menu", "frames 30");
		Play.Do("click Guild Hall", "frames 5", "click Your High Scores", "frames 2");
		Assert.Contains("knight, level 1 knight", Play.Screen());
		Assert.Contains("gave up.", Play.Screen());
		Assert.NotNull(WI.guildHighScores);
		Assert.DoesNotContain(WI.guildHighScores, h => h.character.StartsWith("Error"));
		Play.NoErrors();
	}

	[Fact]
	public void AchievementsAreListed()
	{
		Play.Start();
		Play.Do("click Guild Hall", "click Your Achievements", "frames 2");
		Assert.Contains("Kinds of creature killed", Play.Screen());
		Assert.Contains("Classes that won", Play.Screen());
		Play.NoErrors();
	}

	[Fact]
	public void GuildLoginIsRefused()
	{
		Play.Start();
		// Made-up credentials must be refused and must leave no login behind.
		Play.Do("click Guild Hall", "click Already a member", "key DownArrow", "type someone@example.com", "key DownArrow", "type secret", "click Login", "frames 5");
		Assert.Contains("Login refused", Play.Screen());
		Assert.False(WI.LoggedIn());
	}

	[Fact]
	public void PayPalMembershipDoesNotGoThrough()
	{
		Play.Start();
		// The membership purchase waits for a reply from the payment server; the test expects the
		// server problem message and no login.
		Play.Do("click Guild Hall", "click Join the", "click You will receive", "frames 20");
		Assert.Equal(WMenu.WaitingForPaypal, WI.menu);
		Assert.DoesNotContain("Welcome to the MiterenHackers Guild!", Play.Screen());
		Assert.Contains("Server Problem", Play.Screen());
		Assert.False(WI.LoggedIn());
	}

	[Fact]
	public void MembershipGatesStayClosed()
	{
		Play.Start();
		// Without membership, Multiplayer shows the notice and disables New Game, and the guild
		// hall disables Guild Friends.
		Play.Do("click Multiplayer", "frames 3");
		Assert.Contains("You need to be a Guild Member to play multiplayer.", Play.Screen());
		Assert.Contains("[Button disabled] New Game", Play.Screen());
		Play.Do("click Back", "click Guild Hall", "frames 2");
		Assert.Contains("[Button disabled] Guild Friends", Play.Screen());
	}

	[Fact]
	public void TheStoreSellsNothing()
	{
		Play.Start();
		WI.GoInto(WMenu.Store);
		Play.Do("frames 2");
		Assert.Contains("The App Store appears busy right now.", Play.Screen());
		Play.Do("click Recover...", "frames 2");
		Assert.Contains("No purchases to restore.", Play.Screen());
		// One product is put in the list so the store shows it, and buying it must fail; the
		// finally block empties products and lastError so later tests see an empty store.
		InAppBilling.products = new[] { new ClassProductInfo { classes = new[] { "wizard" }, label = "Wizardry" } };
		try
		{
			WI.GoInto(WMenu.Store);
			Play.Do("frames 2", "click Wizardry", "frames 2");
			Assert.Equal(WMenu.Purchasing, WI.menu);
			Assert.Contains("was not bought", Play.Screen());
		}
		finally
		{
			InAppBilling.products = new ClassProductInfo[0];
			InAppBilling.lastError = string.Empty;
		}
	}

	[Fact]
	public void AMadeUpCDKeyIsRefused()
	{
		Play.Start();
		WI.GoInto(WMenu.CDKey);
		// A key in the dashed shape that CDK.Chck rejects keeps OK disabled; Play Demo then
		// returns to the main menu with no guild key stored.
		Play.Do("frames 2", "type ABCDE-FGHIJ-KLMNO-PQRST-UVWXY", "frames 2");
		Assert.Contains("[Button disabled] OK", Play.Screen());
		Assert.False(CDK.Chck("ABCDE-FGHIJ-KLMNO-PQRST-UVWXY"));
		Play.Do("click Play Demo", "frames 2");
		Assert.Equal(WMenu.Main, WI.menu);
		Assert.Equal(string.Empty, PlayerPrefs.GetString("guildKey"));
		Assert.False(WI.LoggedIn());
	}

	[Fact]
	public void ABugReportSendsTheGameFile()
	{
		Play.NewGame("knight");
		// Out of the start room, where dialogs get the keyboard's focus ring.
		Play.Do("hold LeftArrow 30", "hold RightArrow 40", "frames 30");
		// Sending saves the typed email under bugReportEmail and leaves the send-game menu.
		Play.Do("key Escape", "click I found a bug...", "frames 2", "click Send game file...", "frames 2",
			"type someone@example.com", "key DownArrow", "type I fell through the floor", "frames 2", "click Send", "frames 30");
		Assert.Equal("someone@example.com", PlayerPrefs.GetString("bugReportEmail"));
		Assert.NotEqual(WMenu.SendGame, WI.menu);
		Play.NoErrors();
	}
}

// Front-end jobs: main menu, quitting, the in-game menu, options, help, news, tutorial hints, HUD, aiming.
using System.IO;
using UnityEngine;
using Xunit;

public class FrontEndTests
{
	[Fact]
	public void MainMenuOffersPlayAndTheOtherScreens()
	{
		// Play.Start opens the main menu without starting a game.
		Play.Start();
		var s = Play.Screen();
		foreach (var b in new[] { "Play", "Multiplayer", "Guild Hall", "News", "Options", "Help", "Quit" })
			Assert.Contains("[Button] " + b + "\n", s);
		Assert.Equal(WMenu.Main, WI.menu);
		Play.NoErrors();
	}

	[Fact]
	public void QuitOnTheMainMenuEndsTheProgram()
	{
		Play.Start();
		Play.Do("click Quit", "frames 1");
		Assert.True(EngineHost.quitting);
	}

	[Fact]
	public void GiveUpAsksThenEndsTheGameAndDropsTheSave()
	{
		Play.NewGame("knight");
		Play.Do("key Escape", "click Give Up", "frames 3");
		// Give Up first asks; Resume backs out with the game still going.
		Assert.Contains("Are you sure you want to quit?", Play.Screen());
		Play.Do("click Resume", "frames 3");
		Assert.False(Player.gameOver);
		Play.Do("key Escape", "click Give Up", "frames 3", "click Quit", "frames 20");
		Assert.True(Player.gameOver);
		Assert.Contains("Game Over", Play.Screen());
		// Ending the game this way leaves no saved game behind.
		Assert.Empty(Dungeon.SavedGames());
		Play.NoErrors();
	}

	[Fact]
	public void InGameMenuOpensOnEscapeAndResumes()
	{
		Play.NewGame("knight");
		Play.Do("key Escape", "frames 2");
		Assert.Contains("[Button] Resume Game", Play.Screen());
		Assert.Contains("[Button] Give Up", Play.Screen());
		Play.Do("click Resume Game", "frames 2");
		Assert.Equal(UIMode.None, WI.mode);
		Assert.Contains("[Button] Inventory", Play.Screen());
		Play.NoErrors();
	}

	[Fact]
	public void OptionsAreKeptInPlayerPrefsAcrossARestart()
	{
		Play.Start();
		// Clicking the cycle icon once moves units of measure on to Metric.
		Play.Do("click Options", "click Game", "frames 2", "click <cycleIcon>", "frames 2");
		Assert.Contains("Metric", Play.Screen());
		Play.Do("click Back", "click Back", "frames 2");
		// Leaving the options menus writes the unitsOfMeasure key into the PlayerPrefs file.
		Assert.Contains("unitsOfMeasure", File.ReadAllText(PlayerPrefs.path));
		// Play.Start(true) must keep that file, since the option is read back after it.
		Play.Start(true);
		Play.Do("click Options", "click Game", "frames 2");
		Assert.Contains("Metric", Play.Screen());
		Play.NoErrors();
	}

	[Fact]
	public void AControlIsReboundByTheNextKeyAndEscapeKeepsItOnTheControlsScreen()
	{
		Play.Start();
		// Clicking a binding waits for the next key, which becomes the new binding.
		Play.Do("click Options", "click Controls", "frames 2", "click Map: M", "frames 2", "key N", "frames 2");
		Assert.Contains("[Button] Map: N\n", Play.Screen());
		// Escape while a binding waits leaves it as it was and stays on the controls screen; only
		// a second Escape leaves.
		Play.Do("click Map: N", "frames 2", "key Escape", "frames 2");
		Assert.Contains("[Button] Map: N\n", Play.Screen());
		Assert.Equal(WMenu.OptionsControls, WI.menu);
		Play.Do("key Escape", "frames 2");
		Assert.NotEqual(WMenu.OptionsControls, WI.menu);
		Play.NoErrors();
	}

	[Fact]
	public void HelpShowsTheIndexFollowsALinkAndGoesBack()
	{
		Play.Start();
		Play.Do("click Help", "frames 2");
		Assert.Contains("Walk left and right", Play.Screen());
		// Click steps match a button by the start of its label, here a rich-text colour tag that
		// marks a link.
		Play.Do("click <color", "frames 2");
		Assert.DoesNotContain("Walk left and right", Play.Screen());
		// Escape goes back from the linked page to the index.
		Play.Do("key Escape", "frames 2");
		Assert.Contains("Walk left and right", Play.Screen());
		// Two more Escapes are needed to end on the main menu.
		Play.Do("key Escape", "frames 2", "key Escape", "frames 2");
		Assert.Equal(WMenu.Main, WI.menu);
		Play.NoErrors();
	}

	[Fact]
	public void NewsShowsTheVersionNews()
	{
		Play.Start();
		Play.Do("click News", "frames 5");
		Assert.Contains("Headless build", Play.Screen());
		Play.Do("click Back", "frames 2");
		Assert.Equal(WMenu.Main, WI.menu);
		Play.NoErrors();
	}

	[Fact]
	public void ATutorialHintShowsUntilConfirmedAndNeverAgain()
	{
		Play.NewGame("knight");
		WI.GiveTutorial("hunger", "You are getting hungry. Eat something.");
		Play.Do("frames 2");
		Assert.Contains("You are getting hungry.", Play.Screen());
		Play.Do("click Got it", "frames 2");
		Assert.DoesNotContain("You are getting hungry.", Play.Screen());
		// Confirming stores the hint's key in tutorialsDone, which keeps the second GiveTutorial
		// call from showing it.
		Assert.Contains("hunger", PlayerPrefs.GetString("tutorialsDone"));
		WI.GiveTutorial("hunger", "You are getting hungry. Eat something.");
		Play.Do("frames 2");
		Assert.DoesNotContain("You are getting hungry.", Play.Screen());
		Play.NoErrors();
	}

	[Fact]
	public void TheCharacterKeyTogglesTheSheetBesideTheButtonBar()
	{
		Play.NewGame("knight");
		Play.Do("key C", "frames 2");
		// The sheet shows HP as current/max; a second C hides it again while the button bar stays.
		Assert.Matches(@"HP \d+/\d+", Play.Screen());
		Assert.Contains("You are not hungry.", Play.Screen());
		Play.Do("key C", "frames 2");
		Assert.DoesNotMatch(@"HP \d+/\d+", Play.Screen());
		Assert.Contains("[Button] Inventory", Play.Screen());
		Play.NoErrors();
	}

	[Fact]
	public void AimingAThrowCancelsOrThrows()
	{
		Play.NewGame("knight");
		Play.Do("key I", "frames 2", "click 2 apples", "frames 2", "click Throw", "frames 3");
		// Throw puts the UI in Direction mode, waiting for a direction and power.
		Assert.Equal(UIMode.Direction, WI.mode);
		Assert.Contains("Choose the direction and power.", Play.Screen());
		Play.Do("click Cancel", "frames 3", "key I", "frames 2");
		Assert.Contains("A long sword (in use)", Play.Screen());
		// After Cancel no apple is marked in use, while the sword still is.
		Assert.DoesNotContain("apple (in use)", Play.Screen());
		Play.Do("click An apple", "frames 2", "click Throw", "frames 3");
		// The pointer 5 right of the player sets the aim before Throw is clicked again.
		Play.MouseAt("mouse", Player.creature.transform.position + new Vector3(5, 0, 0));
		Play.Do("click Throw", "frames 10", "key I", "frames 2");
		// After one apple is thrown, apple appears just once on the inventory screen.
		Assert.Single(System.Text.RegularExpressions.Regex.Matches(Play.Screen(), "apple"));
		Assert.Contains("A long sword (in use)", Play.Screen());
		Play.NoErrors();
	}
}

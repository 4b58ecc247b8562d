// Saving, continuing and deleting games, and the save rules: checksum, version, cancelling.
using UnityEngine;
using Xunit;

public class SaveTests
{
	/// <summary>A knight saved and quit to the main menu through the in-game menu.</summary>
	static void SavedKnight()
	{
		Play.NewGame("knight");
		// Three frames after Save & Quit let the save be written before callers read HackPrefs.
		Play.Do("key Escape", "click Save & Quit", "frames 3");
	}

	/// <summary>Slot Save0 copied to the other slots, checksum too, as if two more games were saved.</summary>
	static void FillSlots()
	{
		// Each slot keeps its text under its id and its checksum under the id plus C; clearing the
		// cache makes the menus read the slots again over the next frames.
		foreach (var id in new[] { "Save1", "Save2" })
		{
			HackPrefs.SetString(id, HackPrefs.GetString("Save0"));
			HackPrefs.SetString(id + "C", HackPrefs.GetString("Save0C"));
		}
		Dungeon.ClearSavedGameCache();
		Play.Do("frames 2");
	}

	[Fact]
	public void SaveAndQuitWritesASlotAndOffersToContinue()
	{
		SavedKnight();
		Assert.True(HackPrefs.HasKey("Save0"));
		Assert.Contains("Saved", Play.log.ToString());
		Assert.Contains("[Button] Continue knight", Play.Screen());
		Assert.Equal(Levels.Loader, Application.loadedLevel);
		Play.NoErrors();
	}

	[Fact]
	public void ContinueLoadsTheSavedGame()
	{
		SavedKnight();
		Play.Do("click Continue", "frames 90", "key I", "frames 2");
		Assert.True(Player.creature);
		Assert.Equal("knight", Player.creature.monsterType.name);
		Assert.Contains("2 apples", Play.Screen());
		// A clean save loads with Dungeon.cheat false, and the knight's two starting apples show
		// in the inventory.
		Assert.False(Dungeon.cheat);
		Play.NoErrors();
	}

	[Fact]
	public void ASecondNewGameChoosesItsClassAndSavesToItsOwnSlot()
	{
		SavedKnight();
		Play.Do("click New Game", "frames 80");
		Assert.Contains("Choose Your Class", Play.Screen());
		Play.Do("click wizard", "frames 60", "key Escape", "click Save & Quit", "frames 3", "click Continue Game...", "frames 2");
		Assert.Contains("Level 1 knight", Play.Screen());
		Assert.Contains("Level 1 wizard", Play.Screen());
		Play.NoErrors();
	}

	[Fact]
	public void ASaveWithABadChecksumIsFlagged()
	{
		SavedKnight();
		// Overwriting Save0C means the checksum no longer matches; the game still loads but is
		// flagged through Dungeon.cheat, which is reset so later tests start clear.
		HackPrefs.SetString("Save0C", "0123456789abcdef0123456789abcdef");
		Play.Do("click Continue", "frames 90");
		Assert.True(Player.creature);
		Assert.True(Dungeon.cheat);
		Dungeon.cheat = false;
	}

	[Fact]
	public void ASaveOfAnotherVersionGoesToVersionErrorAndBackLeavesIt()
	{
		SavedKnight();
		// Changing the version line in the saved text marks the slot as another version; the cache
		// is cleared so the menu reads it again.
		HackPrefs.SetString("Save0", HackPrefs.GetString("Save0").Replace("version 222", "version 221"));
		Dungeon.ClearSavedGameCache();
		Play.Do("frames 2", "click Continue", "frames 2");
		Assert.Equal(WMenu.VersionError, WI.menu);
		Assert.Contains("That game file is old.", Play.Screen());
		Play.Do("click Back", "frames 5");
		Assert.Equal(WMenu.Main, WI.menu);
		Assert.Equal(Levels.Loader, Application.loadedLevel);
		Assert.True(HackPrefs.HasKey("Save0"));
		Assert.False(Player.creature);
	}

	[Fact]
	public void ASaveWithoutItsGameTreeIsReportedAndKept()
	{
		SavedKnight();
		// The slot changes after the menu listed it: the text parses, but holds no game.
		HackPrefs.SetString("Save0", "Saved\n version 222\n");
		Play.Do("click Continue", "frames 90");
		Assert.Equal(WMenu.Error, WI.menu);
		Assert.Contains("Corrupted Save File", Play.Screen());
		Assert.False(Dungeon.loadingGame);
		// The corrupt slot is left exactly as written, and loadingGame must end false.
		Assert.Equal("Saved\n version 222\n", HackPrefs.GetString("Save0"));
	}

	[Fact]
	public void ChoosingAmongSavesCanBeCancelled()
	{
		SavedKnight();
		FillSlots();
		Play.Do("click Continue Game...", "frames 2");
		Assert.Equal(WMenu.ChooseGame, WI.menu);
		Play.Do("click Back", "frames 5");
		Assert.Equal(WMenu.Main, WI.menu);
		Assert.Equal(Levels.Loader, Application.loadedLevel);
		// Backing out of the chooser loads nothing and keeps all three slots.
		Assert.Equal(3, Dungeon.SavedGames().Length);
	}

	[Fact]
	public void DeleteSavedGameFromTheOptionsRemovesTheSlot()
	{
		SavedKnight();
		// Deleting the only save removes Save0, and the main menu then offers Play again.
		Play.Do("click Options", "click Game", "frames 2", "click Delete Saved Game...", "frames 2", "click Delete knight", "frames 2");
		Assert.False(HackPrefs.HasKey("Save0"));
		Assert.Empty(Dungeon.SavedGames());
		Play.Do("click Back", "click Back", "frames 2");
		Assert.Contains("[Button] Play", Play.Screen());
		Play.NoErrors();
	}

	[Fact]
	public void ANewGameWithThreeSavesAsksToDeleteOneFirst()
	{
		SavedKnight();
		FillSlots();
		Play.Do("click New Game", "frames 2");
		// With all three slots full, New Game first asks which to delete; Cancel keeps all three,
		// and deleting the knight's save frees a slot and starts the game.
		Assert.Equal(WMenu.DeleteGame, WI.menu);
		Play.Do("click Cancel", "frames 2");
		Assert.Equal(WMenu.Main, WI.menu);
		Assert.Equal(3, Dungeon.SavedGames().Length);
		Play.Do("click New Game", "frames 2", "click Delete knight", "frames 80");
		Assert.Equal(2, Dungeon.SavedGames().Length);
		Assert.Equal(Levels.Game, Application.loadedLevel);
	}
}

using UnityEngine;
using Xunit;

public class StartTests
{
	[Fact]
	public void NewGameGeneratesTheDungeonAndStandsThePlayerInTheStartRoom()
	{
		Play.NewGame();
		Assert.Contains("[Button] Inventory", Play.Screen());
		Assert.True(Player.creature);
		Assert.Equal(Dungeon.instance.startRoom, Player.creature.CurrentRoom());
		Play.NoErrors();
	}
}

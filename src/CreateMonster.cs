using UnityEngine;

/// <summary>
/// Setup shared by everything that creates a monster on someone's behalf.
/// </summary>
public static class CreateMonster
{
	/// <summary>
	/// The new monster is awake and alert. It is tame when asked, or, for the player, with the
	/// chance that the Beast Mastery talent gives ("25% of monsters you create will be tame").
	/// </summary>
	public static void SetupCreatedMonster(Creature creator, Creature created, bool tame)
	{
		if (!tame && creator && creator.IsPlayer())
			tame = creator.rnd.NextDouble() < Dungeon.beastMasteryRate[(int)Player.beastMastery.Value()];
		created.sleep.Set(false);
		created.alert.Set(true);
		created.tame.Set(tame);
		if (tame) created.peace.Set(false);
	}
}

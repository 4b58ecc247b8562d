using UnityEngine;
using System.Collections;

/// <summary>
/// A wall that brings out creatures when the player answers its question (or at once, without a
/// question). uses counts how many times it still works; negative never runs out.
/// </summary>
public class SpawningWall : SpecialWalls
{
	public string interactQuestion;
	public string interactAnswer = "Yes";
	public string[] spawnCreatures = new string[0];
	public string spawnMessage;
	public int uses = 1;

	public override IEnumerator Interact()
	{
		return Player.DoSpawningWall(this);
	}

	public virtual void DoInteractResult()
	{
		if (uses == 0)
		{
			WI.DoQuickMessage("Nothing happens.");
			return;
		}
		if (uses > 0) uses--;
		foreach (string n in spawnCreatures) Dungeon.instance.GenerateMonster(FrontPosition(), Dungeon.MonsterTypeNamed(n));
		if (!string.IsNullOrEmpty(spawnMessage)) WI.DoQuickMessage(spawnMessage);
		Player.creature.UseTime(1);
	}

	public override void SerializeTo(TextTree t)
	{
		base.SerializeTo(t);
		t.Add("uses", uses, 1);
	}

	public override void Deserialize(TextTree t)
	{
		base.Deserialize(t);
		uses = t.GetInt("uses", 1);
	}
}

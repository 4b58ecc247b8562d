using UnityEngine;
using System.Collections;

/// <summary>
/// A wall the player can use, such as a lever or an altar: answering its question runs its effect
/// on the player. Once its uses are spent it asks nothing, and using it does nothing.
/// </summary>
public class InteractiveSpecialWalls : SpecialWalls
{
	public string question;
	public string interactAnswer = "Yes";
	public GameObject effect;
	public int uses = -1;

	public override IEnumerator Interact()
	{
		return Player.DoInteractiveSpecialWalls(this);
	}

	public virtual string InteractQuestion() { return uses == 0 ? string.Empty : question; }
	public virtual string InteractLabel() { return Label(); }

	public virtual void DoInteractResult()
	{
		if (uses == 0 || !effect)
		{
			WI.DoQuickMessage("Nothing happens.");
			return;
		}
		if (uses > 0) uses--;
		new EffectInput(Player.creature).ActivateOnce(effect);
		Player.creature.UseTime(1);
	}

	public override void SerializeTo(TextTree t)
	{
		base.SerializeTo(t);
		t.Add("uses", uses, -1);
	}

	public override void Deserialize(TextTree t)
	{
		base.Deserialize(t);
		uses = t.GetInt("uses", -1);
	}
}

using System;

/// <summary>
/// A spell a creature knows, until forgetTime in its own time.
/// </summary>
[Serializable]
public class LearnedSpell
{
	public ItemType type;
	public float forgetTime;

	public virtual void SerializeTo(TextTree t)
	{
		t.Add("type", type);
		t.Add("forgetTime", forgetTime);
	}

	public virtual void Deserialize(TextTree t)
	{
		type = t.GetItemType("type");
		forgetTime = t.GetFloat("forgetTime");
	}
}

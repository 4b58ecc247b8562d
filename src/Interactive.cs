using UnityEngine;

/// <summary>
/// Scenery the player can move or switch. Its pose and whether it is active are saved, indexed by
/// Dungeon.serializedComponents.
/// </summary>
public class Interactive : MonoBehaviour
{
	public virtual void SerializeTo(TextTree t)
	{
		t.Add("pose", transform);
		t.Add("inactive", !gameObject.activeSelf);
	}

	public virtual void Deserialize(TextTree t)
	{
		if (t == null) return;
		if (t.GetCommaList("pose").Length == 7) t.GetTo("pose", transform);
		gameObject.SetActive(!t.GetBoolean("inactive"));
	}
}

/*
 * Shows a wall inscription. When the wall has no text of its own, it picks one non-empty line of
 * the dungeon's rumours asset and keeps it in interactText, so later reads and saves repeat the
 * same line.
 */
using UnityEngine;
using System.Collections;

/// <summary>Writing on the wall: one of the rumours, chosen by the room, or its own text.</summary>
public class Graffiti : SpecialWalls
{
	public override IEnumerator Interact()
	{
		if (string.IsNullOrEmpty(interactText) && Dungeon.instance.rumours)
		{
			string[] lines = Dungeon.instance.rumours.text.Split(new[] { '\n' }, System.StringSplitOptions.RemoveEmptyEntries);
			// The line index comes from room.rnd when the room has one, so the room's stream
			// decides which rumour it shows; otherwise a time-dependent stream is used.
			if (lines.Length > 0) interactText = lines[(room && room.rnd != null ? room.rnd : RandomStream.TimeDependent()).Next(lines.Length)].Trim();
		}
		Player.didInteract = true;
		WI.DoMessage("Graffiti", "Someone has written here:\n\"" + interactText + "\"");
		yield return WI.WaitForDialog();
	}

	public override void SerializeTo(TextTree t)
	{
		base.SerializeTo(t);
		// Only non-empty text is written, so a graffiti that was never read saves no text and
		// picks its rumour on its first read.
		if (!string.IsNullOrEmpty(interactText)) t.AddText("text", interactText);
	}

	public override void Deserialize(TextTree t)
	{
		base.Deserialize(t);
		if (!string.IsNullOrEmpty(t.GetString("text", string.Empty))) interactText = t.GetText("text");
	}
}

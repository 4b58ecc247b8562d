using UnityEngine;

/// <summary>
/// Text rising from a creature, such as a change of hit points; it fades out after
/// WI.floatingTextTime seconds.
/// </summary>
public class FloatingText {
	public string text;
	public Color color;
	public Creature creature;
	public Vector3 position;
	public float time;
}

using UnityEngine;

/// <summary>
/// Mushroom patches: the chance per room, and for each colour the sparkle, the creatures a big
/// enough patch forms, how many mushrooms it takes and whether the creature comes tame.
/// </summary>
[System.Serializable]
public class MushroomInfo
{
	public float rate;
	public ParticleSystem redSparkler;
	public ParticleSystem blueSparkler;
	public string[] redMonsters = new string[0];
	public string[] blueMonsters = new string[0];
	public int redMinimum;
	public int blueMinimum;
	public bool redTame;
	public bool blueTame;
}

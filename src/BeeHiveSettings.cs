/// <summary>
/// Chance per room, from minDepth down, that an ordinary room holds a bee hive.
/// </summary>
[System.Serializable]
public class BeeHiveSettings
{
	public float rate;
	public int minDepth;
}

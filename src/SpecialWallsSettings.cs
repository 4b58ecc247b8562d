/// <summary>
/// The special walls one branch can hold, and the chance per room of one.
/// </summary>
[System.Serializable]
public class SpecialWallsSettings
{
	public SpecialWallsInfo[] specials = new SpecialWallsInfo[0];
	public int targetCount;
	public float baseRate;
}

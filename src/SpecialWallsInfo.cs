using UnityEngine;

/// <summary>
/// One kind of special wall: its prefab (with a SpecialWalls component), map label and icon, how
/// many wall tiles it covers, the shallowest depth it appears at, and how many exist of maxCount.
/// </summary>
[System.Serializable]
public class SpecialWallsInfo
{
	public enum Position { Any, LeftOnly, RightOnly, LeftAndRightOnly }

	public GameObject prefab;
	public string mapLabel;
	public Texture mapIcon;
	public int widthInWalls = 1;
	public Position position;
	public int minDepth;
	public int maxCount;
	[System.NonSerialized]
	public int count;
}

using UnityEngine;

/// <summary>
/// Per-type behaviour settings read by MonsterAI and CreatureC (MonsterType.ai).
/// </summary>
[System.Serializable]
public class MonsterAIInfo
{
	public float startSleepingRate;
	public float startPeacefulRate;
	public Vector3 startFaceDirection;
	public string hideAs;
	public bool stayInRoom;
	public bool fly;
	public float flyAttackPoint = 0.5f;
	public string idleSpecial;
	public string idleSpecialWeapon;
	public Vector3 idleSpecialPosition;
}

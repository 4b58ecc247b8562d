using UnityEngine;

/// <summary>
/// Debug overlay made from WI.creatureGuiPrefab for each creature when Dungeon.debugCreatureGUI is
/// set: shows the creature's name and hit points above it.
/// </summary>
public class CreatureGUI : MonoBehaviour {
	public Creature creature;

	public virtual void OnGUI() {
		if (!creature || !Camera.main) return;
		var p = Camera.main.WorldToScreenPoint(creature.transform.position + Vector3.up * 2);
		if (p.z < 0) return;
		GUI.Label(new Rect(p.x - 60, Screen.height - p.y, 120, 20), creature.LabelThe() + " " + Mathf.Ceil(creature.hp) + "/" + creature.hpMax, WI.labelSmallCenterStyle);
	}
}

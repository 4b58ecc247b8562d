using UnityEngine;
using System;

/// <summary>
/// A stone that works as a portal while it lies in the world; the dungeon keeps the list of them.
/// </summary>
[Serializable]
public class PortalStone : Item
{
	public override void Awake()
	{
		base.Awake();
		var all = Dungeon.instance.allPortalStones;
		if (Array.IndexOf(all, this) >= 0) return;
		Array.Resize(ref all, all.Length + 1);
		all[all.Length - 1] = this;
		Dungeon.instance.allPortalStones = all;
	}

	public override void OnDestroy()
	{
		base.OnDestroy();
		if (Dungeon.instance) Dungeon.instance.allPortalStones = Array.FindAll(Dungeon.instance.allPortalStones, ps => ps != this);
	}

	public virtual bool IsActive() { return !owner && !container && gameObject.activeInHierarchy; }
}

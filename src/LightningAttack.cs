using UnityEngine;
using System;

/// <summary>
/// A lightning bolt; its visual is a line through the given points that fades out.
/// </summary>
[Serializable]
public class LightningAttack : RangedAttack
{
	public LineRenderer boltPrefab;
	public float boltTime = 0.3f;

	public virtual void DoVisual(Vector3[] points, int n)
	{
		if (!boltPrefab) return;
		var bolt = (LineRenderer)Instantiate(boltPrefab);
		bolt.SetVertexCount(n);
		for (int i = 0; i < n; i++) bolt.SetPosition(i, points[i]);
		Destroy(bolt.gameObject, boltTime);
	}
}

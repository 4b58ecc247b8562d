/*
 * Serializable effect prefab paired with a rate that defaults to 1.
 */
using UnityEngine;

[System.Serializable]
public class RatedEffect {
	public GameObject effect;
	public float rate = 1f;
}

/*
 * Serializable pairing of an animation name string with a prefab.
 */
using UnityEngine;

[System.Serializable]
public class PregeneratedSweep
{
	public string anim;
	public GameObject prefab;
}

/*
 * Struct of two int arrays; copies of it share the same arrays.
 */
using UnityEngine;

[System.Serializable]
public struct MonFreq
{
	public int[] freq;
	public int[] likely;
}

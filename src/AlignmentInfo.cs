/*
 * Serializable record pairing an alignment value with an array of name-suffix strings.
 */
using UnityEngine;

[System.Serializable]
public class AlignmentInfo
{
	public Alignment alignment;
	public string[] nameSuffixes;
}

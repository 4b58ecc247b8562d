/*
 * Serializable grouping of a Race, a Phylum and a Speech value.
 */
using UnityEngine;

[System.Serializable]
public class RaceData {
	public Race race;
	public Phylum phylum;
	public Speech speech;
}

/*
 * Two serializable selector kinds: Basic is zero, Advanced is one.
 */
using UnityEngine;

[System.Serializable]
public enum SelectorType
{
	Basic,
	Advanced
}

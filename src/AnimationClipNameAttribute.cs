/*
 * Empty Unity PropertyAttribute with no members; it carries no data and only marks fields.
 */
using System;
using UnityEngine;

[Serializable]
public class AnimationClipNameAttribute : PropertyAttribute {
}

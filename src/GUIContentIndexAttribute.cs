using System;
using UnityEngine;

/// <summary>
/// Shows an int field in the inspector as a dropdown built by the named method, which returns
/// GUIContent[]. The stored value is the dropdown position plus offset, so with -1 the list's
/// first (empty) entry stores -1, the "none" value.
/// </summary>
[Serializable]
public class GUIContentIndexAttribute : PropertyAttribute {
	public string methodName;
	public int offset;

	public GUIContentIndexAttribute(string methodName, int offset) {
		this.methodName = methodName;
		this.offset = offset;
	}
}

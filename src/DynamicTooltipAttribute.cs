using System;
using UnityEngine;

/// <summary>
/// Inspector tooltip text computed by the named method of the given type; only the editor reads it.
/// </summary>
[Serializable]
public class DynamicTooltipAttribute : PropertyAttribute {
	public Type type;
	public string methodName;

	public DynamicTooltipAttribute(Type type, string methodName) {
		this.type = type;
		this.methodName = methodName;
	}
}

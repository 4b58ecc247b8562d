// Stand-in for the Unity attributes the scripts use, and ScriptableObject (headless engine).
using System;

namespace UnityEngine {

// AddComponent adds the required components first, as Unity does.
[AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
public sealed class RequireComponent : Attribute {
	public Type m_Type0, m_Type1, m_Type2;
	public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
}

[AttributeUsage(AttributeTargets.Class)]
public sealed class ExecuteInEditMode : Attribute { }

[AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = false)]
public abstract class PropertyAttribute : Attribute { }

[AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = true)]
public class HeaderAttribute : PropertyAttribute {
	public HeaderAttribute(string header) { }
}

public class ScriptableObject : Object { }
}

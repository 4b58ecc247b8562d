// Stand-in for the Boo and UnityScript runtime libraries (Boo.Lang, Boo.Lang.Runtime, UnityScript.Lang) that the converted scripts call.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Boo.Lang {

// A Boo generator: an IEnumerable whose enumerator subclasses GenericGeneratorEnumerator<T>.
[Serializable]
public abstract class GenericGenerator<T> : IEnumerable<T> {
	public abstract IEnumerator<T> GetEnumerator();
	IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
}

// Subclasses switch on _state in MoveNext and yield through Yield/YieldDefault.
[Serializable]
public abstract class GenericGeneratorEnumerator<T> : IEnumerator<T> {
	protected T _current;
	protected int _state;
	public T Current { get { return _current; } }
	object IEnumerator.Current { get { return _current; } }
	public abstract bool MoveNext();
	public void Reset() { throw new NotSupportedException(); }
	public void Dispose() { }
	protected bool Yield(int state, T value) { _state = state; _current = value; return true; }
	protected bool YieldDefault(int state) { _state = state; _current = default(T); return true; }
}
}

namespace Boo.Lang.Runtime {

public static class RuntimeServices {
	public static string op_Addition(string lhs, string rhs) { return lhs + rhs; }
	public static string op_Addition(string lhs, object rhs) { return lhs + rhs; }
	public static string op_Addition(object lhs, string rhs) { return lhs + rhs; }

	public static Array AddArrays(Type elementType, Array lhs, Array rhs) { return AddArrays(elementType, new Array[] { lhs, rhs }); }
	public static Array AddArrays(Type elementType, params Array[] arrays) {
		int n = 0;
		foreach (Array a in arrays) n += a.Length;
		Array r = Array.CreateInstance(elementType, n);
		n = 0;
		foreach (Array a in arrays) { Array.Copy(a, 0, r, n, a.Length); n += a.Length; }
		return r;
	}

	// Boo's ==: null-safe, numbers by value, otherwise Equals.
	public static bool EqualityOperator(object lhs, object rhs) {
		if (lhs == rhs) return true;
		if (lhs == null) return rhs.Equals(null);
		if (rhs == null) return lhs.Equals(null);
		if (IsNumber(lhs) && IsNumber(rhs)) return Convert.ToDouble(lhs) == Convert.ToDouble(rhs);
		return lhs.Equals(rhs);
	}
	static bool IsNumber(object o) { TypeCode c = Type.GetTypeCode(o.GetType()); return c >= TypeCode.Char && c <= TypeCode.Decimal && !(o is Enum); }

	// Boo truthiness: null false, bool itself, numbers non-zero, anything else true.
	public static bool ToBool(object value) {
		if (value == null) return false;
		if (value is bool) return (bool)value;
		if (IsNumber(value)) return Convert.ToDouble(value) != 0;
		return true;
	}
}
}

namespace UnityScript.Lang {

// UnityScript's dynamic Array.
public class Array : IEnumerable {
	/// <summary>
	/// Only indexing, length, Add, Shift, ToBuiltin and enumeration exist in this stub, while
	/// UnityScript's Array also has members such as Push, Pop and Join.
	/// </summary>
	internal readonly ArrayList items = new ArrayList();
	public int length { get { return items.Count; } }
	public object this[int index] { get { return items[index]; } set { items[index] = value; } }
	public void Add(object value) { items.Add(value); }
	public object Shift() {
		if (items.Count == 0) return null;
		object first = items[0];
		items.RemoveAt(0);
		return first;
	}
	public System.Array ToBuiltin(Type type) {
		System.Array a = System.Array.CreateInstance(type, items.Count);
		for (int i = 0; i < items.Count; i++) a.SetValue(items[i], i);
		return a;
	}
	public IEnumerator GetEnumerator() { return items.GetEnumerator(); }
}

// Lowered `for (x in list)`: Update writes the loop variable back into the list element.
public static class UnityRuntimeServices {
	sealed class ListEnumerator : IEnumerator {
		internal IList list; internal int index = -1;
		public object Current { get { return list[index]; } }
		public bool MoveNext() { return ++index < list.Count; }
		public void Reset() { index = -1; }
	}
	public static IEnumerator GetEnumerator(object obj) {
		IList list = obj is Array ? ((Array)obj).items : obj as IList;
		if (list != null) return new ListEnumerator { list = list };
		IEnumerable e = obj as IEnumerable;
		return e != null ? e.GetEnumerator() : new object[] { obj }.GetEnumerator();
	}
	public static void Update(IEnumerator enumerator, object newValue) {
		ListEnumerator l = enumerator as ListEnumerator;
		if (l != null && l.index < l.list.Count && !ReferenceEquals(l.list[l.index], newValue)) l.list[l.index] = newValue;
	}
}
}

namespace P31RestKit { internal static class Placeholder { } }
namespace SpriteTileMap { internal static class Placeholder { } }

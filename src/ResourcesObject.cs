using UnityEngine;

/// <summary>
/// Holds assets for lookup by name; the help pages take their images from one on "/HtmlImages".
/// </summary>
public class ResourcesObject : MonoBehaviour {
	public Object[] objects;

	public virtual Object Find(string objectName) {
		foreach (var o in objects) if (o && o.name == objectName) return o;
		return null;
	}
}

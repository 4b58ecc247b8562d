using UnityEngine;

/// <summary>
/// Scene object "/ModifiedSkin" holding the mobile GUI skin; Customize gives a style the skin's
/// font.
/// </summary>
public class ModifiedSkin : MonoBehaviour {
	public GUISkin skin;

	public virtual void Customize(GUIStyle style) {
		if (!style.font) style.font = skin.font;
	}
}

using UnityEngine;

/// <summary>
/// Scene object "/GeneratedIcons": its presence (Dungeon.generatedIcons) tells that the item and
/// creature icons have been rendered and can be drawn.
/// </summary>
public class GeneratedIcons : MonoBehaviour {
}

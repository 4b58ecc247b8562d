using UnityEngine;

/// <summary>
/// The telepathy visual placed on a sensed creature (Dungeon.espPrefab).
/// </summary>
public class ESP : MonoBehaviour
{
}

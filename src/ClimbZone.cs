/*
 * Marks an object climbable, flagging whether its top and bottom can be reached.
 */
using UnityEngine;

/// Climbable object.
[System.Serializable]
public class ClimbZone : MonoBehaviour {
    public bool top;    // Can climb to the top.
    public bool bottom; // Can climb down the bottom.
}

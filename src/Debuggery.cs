using UnityEngine;

[System.Serializable]
public class Debuggery {
    public Vector3 p1, p2;
    public float r;
    public Color color;
    /// <summary>
    /// Lets code build debug entries directly, beside the inspector.
    /// </summary>
    public Debuggery(Vector3 pt1, Vector3 pt2, float ra, Color c){
        p1 = pt1;  p2 = pt2;  r = ra;  color = c;
    }
}

/*
 * Serializable record of two points, a radius and a color, all set by the constructor.
 */
using UnityEngine;

[System.Serializable]
public class Debuggery {
    public Vector3 p1, p2;
    public float r;
    public Color color;
    public Debuggery(Vector3 p1, Vector3 p2, float r, Color color){
        this.p1 = p1;  this.p2 = p2;  this.r = r;  this.color = color;
    }
}

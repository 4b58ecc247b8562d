/*
 * Builds a two-sided flat strip of the given width stretched between the top and bottom
 * transforms. The mesh is rebuilt only when either end moves more than 0.01 units, compared as a
 * squared distance of 0.0001.
 */
using UnityEngine;
using System;

[Serializable]
[RequireComponent(typeof(MeshFilter))]
[RequireComponent(typeof(MeshRenderer))]
public class PaperMesh : MonoBehaviour
{
    public Transform top;
    public Transform bottom;
    public float width = 0.3f;
    Mesh mesh;
    Vector3 lastTopPosition;
    Vector3 lastBottomPosition;

    virtual public void Start()
    {
        Update();
    }

    virtual public void Update()
    {
        if (!top || !bottom) return;
        if ((lastTopPosition - top.transform.position).sqrMagnitude < 0.0001f && (lastBottomPosition - bottom.transform.position).sqrMagnitude < 0.0001f) return;
        lastTopPosition = top.transform.position;
        lastBottomPosition = bottom.transform.position;

        if (!mesh)
        {
            mesh = new Mesh();
            ((MeshFilter)GetComponent(typeof(MeshFilter))).sharedMesh = mesh;
        }

        // The vertices are computed in world space with TransformPoint, so this object's own
        // transform is reset to keep them from being transformed a second time.
        transform.position = Vector3.zero;
        transform.rotation = Quaternion.identity;

        if (!top || !bottom) return;

        Vector3[] verts = new Vector3[8];
        verts[0] = top.TransformPoint(new Vector3(0, width / 2, 0));
        verts[1] = top.TransformPoint(new Vector3(0, -width / 2, 0));
        verts[2] = bottom.TransformPoint(new Vector3(0, width / 2, 0));
        verts[3] = bottom.TransformPoint(new Vector3(0, -width / 2, 0));
        // The four corners are duplicated so the back face gets its own UVs and normals instead of
        // sharing the front's.
        verts[4] = verts[0];
        verts[5] = verts[1];
        verts[6] = verts[2];
        verts[7] = verts[3];

        // magn is the distance between the midpoints of the two ends. Used as the V extent, it
        // makes the texture repeat along the strip's length instead of stretching.
        float magn = ((((verts[0] + verts[1]) / 2) - ((verts[2] + verts[3]) / 2))).magnitude;

        mesh.vertices = verts;
        // The front face samples U from 0 to 0.5 and the back face from 1 to 0.5, so each side
        // shows a different half of the texture.
        mesh.uv = new Vector2[]{
			new Vector2 (0, 0),
			new Vector2 (0.5f, 0),
			new Vector2 (0, -magn),
			new Vector2 (0.5f, -magn),
			new Vector2 (1, 0),
			new Vector2 (0.5f, 0),
			new Vector2 (1, -magn),
			new Vector2 (0.5f, -magn)
		};
        // The last two triangles use reversed winding so the back face points the opposite way.
        mesh.triangles = new int[] { 0, 1, 3, 0, 3, 2, 7, 5, 4, 4, 6, 7 };
        mesh.RecalculateNormals();
        mesh.RecalculateBounds();
    }

    virtual public void OnDrawGizmos()
    {
    }
}

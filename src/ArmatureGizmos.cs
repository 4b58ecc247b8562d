/*
 * While the object is selected in the editor, draws an orange line along each transform's local X
 * axis and a darker line from each transform to each of its children, recursing through the
 * hierarchy below this object.
 */
using System;
using UnityEngine;
using UnityScript.Lang;
using Boo.Lang;
 
[System.Serializable]
public class ArmatureGizmos : MonoBehaviour
{
	public virtual void OnDrawGizmosSelected()
	{
		DrawLinesToChildren(this.transform);
	}
	
	public virtual void DrawLinesToChildren(Transform t)
	{
		Gizmos.color = new Color(1f,0.4f,0);
		
		// TransformPoint includes scale, so this line's length follows the transform's X scale.
		Gizmos.DrawLine(t.position, t.TransformPoint( new Vector3(1,0,0) ));
		
		Gizmos.color = new Color(0.4f,0.4f,0);
		
		foreach(Transform child in t) {
			Gizmos.DrawLine(t.position, child.position);
			DrawLinesToChildren(child);
		}
	}
	
	public virtual void Main()
	{
	}
}

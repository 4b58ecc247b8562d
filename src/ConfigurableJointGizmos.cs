/*
 * Always draws, in the editor, a short ray from the ConfigurableJoint's anchor along its axis,
 * with both converted from local to world space. It needs a ConfigurableJoint on the same object.
 */
using System;
using UnityEngine;
using UnityScript.Lang;
using Boo.Lang;
 
[System.Serializable]
public class ConfigurableJointGizmos : MonoBehaviour
{
	public virtual void OnDrawGizmos()
	{
		ConfigurableJoint cj = (ConfigurableJoint)(GetComponent(typeof(ConfigurableJoint)));
		
		Gizmos.color = new Color(0.4f,0.4f,0);
		Gizmos.DrawRay(transform.TransformPoint(cj.anchor),
						transform.TransformDirection(cj.axis) * 0.2f);
	}
	
	public virtual void Main()
	{
	}
}

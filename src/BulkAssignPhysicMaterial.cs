/*
 * In Awake, gives the colliders found on this object and its children the chosen physic material.
 * An empty restrictToTag applies it to all of them; otherwise only colliders with that tag get it.
 */
using System;
using UnityEngine;
using UnityScript.Lang;
using Boo.Lang;
 
[System.Serializable]
public class BulkAssignPhysicMaterial : MonoBehaviour
{
	public PhysicMaterial material;
	
	public string restrictToTag = string.Empty;
	
	public virtual void Awake()
	{
		object[] colliders = GetComponentsInChildren(typeof(Collider));
		
		foreach(object o in colliders) {
			
			Collider c = (Collider)o;
			
			if(string.IsNullOrEmpty(restrictToTag) ||
				c.CompareTag(restrictToTag)) {
				
				c.material = material;
			}
		}
	}
	
	public virtual void Main()
	{
	}
}

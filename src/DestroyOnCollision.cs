/*
 * Destroys whatever game object collides with this one as soon as the collision begins, and leaves
 * this object in place.
 */
using System;
using UnityEngine;
using UnityScript.Lang;
using Boo.Lang;
 
[System.Serializable]
public class DestroyOnCollision : MonoBehaviour
{
	public virtual void OnCollisionEnter(Collision collision)
	{
		Destroy(collision.gameObject);
	}
	
	public virtual void Main()
	{
	}
}

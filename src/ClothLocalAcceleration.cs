/*
 * Every frame, adds an acceleration given in this object's local space to the cloth's external
 * acceleration, so the added force turns with the object.
 */
using System;
using UnityEngine;
using UnityScript.Lang;
using Boo.Lang;
 
[System.Serializable]
[RequireComponent(typeof(Cloth))]
public class ClothLocalAcceleration : MonoBehaviour
{
	public Vector3 localAcceleration = new Vector3(0,0,-1);
	
	private Cloth cloth;
	private Vector3 world;
	
	public virtual void Start()
	{
		cloth = GetComponent<Cloth>();
		// The value the cloth had at Start is kept as the world-space base, so each Update
		// rebuilds the sum from it instead of adding on top of the last frame.
		world = cloth.externalAcceleration;
	}
	
	public virtual void Update()
	{
		cloth.externalAcceleration = world + transform.TransformDirection(localAcceleration);
	}
	
	public virtual void Main()
	{
	}
}

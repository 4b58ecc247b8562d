/*
 * Scrolls a material's main texture offset each frame by rate times frame time. It can optionally
 * scale this by a rigidbody's forward speed, and can apply the same shift to the _BumpMap offset.
 * Start falls back to the renderer's own material when none is assigned, and OnDisable sets the
 * offsets back to zero.
 */
using System;
using UnityEngine;
using UnityScript.Lang;
using Boo.Lang;
 
// this script animates the texture on the given surface (or own)

[System.Serializable]
public class AnimateUV : MonoBehaviour
{
	public Material sharedMaterial;
	public Vector2 rate = new Vector2(0.00f, 0.1f);
	public Rigidbody relativeToSpeedOf;
	public bool animateNormalMap = false;
		
	public virtual void Start()
	{
		if(!sharedMaterial)
			sharedMaterial = GetComponent<Renderer>().material;
	}
	
	public virtual void OnDisable()
	{
		sharedMaterial.mainTextureOffset = Vector2.zero;
		
		if(animateNormalMap)
			sharedMaterial.SetTextureOffset("_BumpMap", Vector2.zero);
	}
	
	public virtual void Update()
	{
		Vector2 mod = rate * Time.deltaTime;
		
		if(relativeToSpeedOf)
			mod *= relativeToSpeedOf.transform.InverseTransformDirection(relativeToSpeedOf.velocity).z;
		
		sharedMaterial.mainTextureOffset += mod;
		
		if(animateNormalMap)
			sharedMaterial.SetTextureOffset("_BumpMap", sharedMaterial.GetTextureOffset("_BumpMap") + mod);
	}
	
	public virtual void Main()
	{
	}
}

/*
 * Moves a material's main texture offset by a fixed step every period seconds in a coroutine, so
 * the texture jumps instead of scrolling smoothly. When no material is assigned, it uses the
 * renderer's own material.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityScript.Lang;
using Boo.Lang;
 
// this script animates the texture on the given surface (or own)

[System.Serializable]
public class AnimateUVStepped : MonoBehaviour
{
	public Material sharedMaterial;
	public float period = 0.05f;
	public Vector2 step = new Vector2(0.00f, 0.25f);
	
	public virtual IEnumerator Start()
	{
		Material m = sharedMaterial;
		if(!m)
			m = GetComponent<Renderer>().material;
		
		// The loop ends once this component is destroyed, because a destroyed Unity object tests
		// false.
		while(this) {
			
			m.mainTextureOffset += step;		
		
			yield return new WaitForSeconds(period);
		}
	}
	
	public virtual void Main()
	{
	}
}

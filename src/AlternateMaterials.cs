/*
 * Swaps a renderer's materials to match a Visibility level: at or below Disabled it uses the
 * disabled material, at or below Dark the dark one, otherwise it restores the materials captured
 * in Awake. Renderers that started with exactly two materials get both slots set, and any other
 * count is handled as a single material.
 */
using System;
using UnityEngine;
using UnityScript.Lang;
using Boo.Lang;
 
[System.Serializable]
public class AlternateMaterials : MonoBehaviour
{
	public Material dark;
	public Material secondDarkMaterial;
	public Material disabled;
	
	/// <summary>
	/// Captured once in Awake, so SetVisibility must not run before Awake; restoring from this
	/// array undoes any earlier swap.
	/// </summary>
	private Material[] initialMaterials;
	
	public virtual void Awake()
	{
		initialMaterials = GetComponent<Renderer>().sharedMaterials;
	}
	
	public virtual void SetVisibility(Visibility vis)
	{
		if(initialMaterials.Length == 2) {
			
			// An unset disabled material falls through to the Dark test, and an unset dark
			// material falls through to the restore branch.
			if(vis <= Visibility.Disabled
					&& disabled)
				GetComponent<Renderer>().sharedMaterials = new Material[] { disabled, disabled };
			
			else if(vis <= Visibility.Dark
					&& dark)
				GetComponent<Renderer>().sharedMaterials = new Material[]
					{ dark,
					(!secondDarkMaterial) ? initialMaterials[1] : secondDarkMaterial
					};
			
			else
				GetComponent<Renderer>().sharedMaterials = initialMaterials;
		}
		else {
			
			if(vis <= Visibility.Disabled
					&& disabled)
				GetComponent<Renderer>().sharedMaterial = disabled;
			
			else if(vis <= Visibility.Dark
					&& dark)
				GetComponent<Renderer>().sharedMaterial = dark;
				
			else
				GetComponent<Renderer>().sharedMaterial = initialMaterials[0];
		}
	}
	
	public virtual void Main()
	{
	}
}

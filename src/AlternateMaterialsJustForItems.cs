/*
 * Holds a single Inspector-assigned material field, noCubemaps, and defines no behaviour of its
 * own.
 */
using System;
using UnityEngine;
using UnityScript.Lang;
using Boo.Lang;
	
[System.Serializable]
public class AlternateMaterialsJustForItems : MonoBehaviour
{
	public Material noCubemaps;
	
	public virtual void Main()
	{
	}
}

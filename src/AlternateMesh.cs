/*
 * Holds a single Inspector-assigned Mesh field, whenCovered, and defines no behaviour of its own.
 */
using System;
using UnityEngine;
using UnityScript.Lang;
using Boo.Lang;
 
[System.Serializable]
public class AlternateMesh : MonoBehaviour
{
	public Mesh whenCovered;

	public virtual void Main()
	{
	}
}

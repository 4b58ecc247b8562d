/*
 * Deactivates its object in Awake. If the object is reactivated later, Start runs on that first
 * enable and deactivates it again.
 */
using System;
using UnityEngine;
using UnityScript.Lang;
using Boo.Lang;
 
 
[System.Serializable]
public class DisableOnStart : MonoBehaviour
{
	public virtual void Awake()
	{
		gameObject.SetActive(false);
	}
	
	public virtual void Start()
	{
		gameObject.SetActive(false);
	}
	
	public virtual void Main()
	{
	}
}

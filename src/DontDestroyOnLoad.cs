/*
 * Marks its game object to survive scene loads, starting from when Start runs.
 */
using System;
using UnityEngine;
using UnityScript.Lang;
using Boo.Lang;
 
[System.Serializable]
public class DontDestroyOnLoad : MonoBehaviour
{
	public virtual void Start()
	{
		DontDestroyOnLoad(gameObject);
	}
	
	public virtual void Main()
	{
	}
}

/*
 * When the player's collider enters this trigger, waits one frame and then runs the configured
 * command and argument through Player.DoCommand; other colliders are ignored.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityScript.Lang;
using Boo.Lang;
 
[System.Serializable]
public class TriggerPlayerCommand : MonoBehaviour
{
	public string command;
	public string arg;
	
	public virtual IEnumerator OnTriggerEnter(Collider other)
	{
		Creature c = (Creature)other.GetComponent(typeof(Creature));

		if(c && c.IsPlayer()) {
			yield return null;
			
			Player.DoCommand(command,arg);
		}
	}
	
	public virtual void Main()
	{
	}
}

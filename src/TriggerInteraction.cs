using UnityEngine;
using System;
using System.Collections;

/// <summary>
/// A place (such as a portal) that offers the player a choice on entering: Cancel or one button
/// per option, and the chosen option's effect runs on the player.
/// </summary>
public class TriggerInteraction : MonoBehaviour
{
	[Serializable]
	public class Options
	{
		public string button;
		public GameObject effect;
	}

	public string actionTitle;
	public string actionPrompt;
	public Options[] options = new Options[0];

	public virtual IEnumerator OnTriggerEnter(Collider other)
	{
		Creature c = other.GetComponent<Creature>();
		if (c && c.IsPlayer() && Player.instance)
		{
			yield return null;
			Player.instance.StartCoroutine_Auto(new Player.DoActionOnPortalGenerator(this).GetEnumerator());
		}
	}
}

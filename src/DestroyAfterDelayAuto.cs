/*
 * Destroys its object after delay seconds, after activating an optional replacement and spawning
 * an optional replacementPrefab with the same pose and parent. When detachAndDelayParticles is
 * set, it stops emission on child legacy emitters and particle systems, and Die waits frame by
 * frame until none of them has particles left. When dimLights is set, child lights fade over a
 * little more than the delay. A delay of Infinity skips the timer, so destruction then needs a
 * call to Die or DieNow, and DieNow does not wait for particles.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityScript.Lang;
using Boo.Lang;
 
[System.Serializable]
public class DestroyAfterDelayAuto : MonoBehaviour
{
	public float delay = 10f;
	public bool detachAndDelayParticles = true;
	public bool dimLights = true;
	
	/// <summary>
	/// These arrays are filled in Start only when detachAndDelayParticles is true, and Die and
	/// DieNow read them under that same flag, so neither should run before Start.
	/// </summary>
	private ParticleEmitter[] emitters;
	private ParticleSystem[] psystems;
	public GameObject replacement;
	public GameObject replacementPrefab;
		
	public virtual IEnumerator Start()
	{
		if(detachAndDelayParticles) {
			
			emitters = GetComponentsInChildren<ParticleEmitter>();
			
			psystems = GetComponentsInChildren<ParticleSystem>();
		}
		
		if(dimLights)
			StartCoroutine(DimLights());
		
		if(delay != Mathf.Infinity) {
		
			yield return new WaitForSeconds(delay);
	
			StartCoroutine(Die());
		}
	}
	
	public virtual IEnumerator DimLights()
	{
		// Lights are gathered once, so lights added later are not dimmed.
		var lights = GetComponentsInChildren<Light>();
		
		foreach(Light l in lights) {
			FlickerLight fl = l.GetComponent<FlickerLight>();
			if(fl)
				Destroy(fl);
		}
		
		// Twenty steps each multiply intensity by 0.8, which leaves about 1.2% of the start
		// (0.8^20 ≈ 0.0115). The steps are spread over delay + 0.5 seconds: with delay 10, each
		// wait is 0.525 s, so the fade is still running when the object is due to die.
		for(int i = 0 ; i < 20 ; i++) {
			
			foreach(Light l in lights)
				l.intensity *= 0.8f;
			
			yield return new WaitForSeconds( (delay + 0.5f) / 20 );
		}
	}
	
	public virtual IEnumerator Die()
	{
		if(replacement)
			replacement.SetActive(true);
			
		if(replacementPrefab) {
			GameObject inst = (GameObject)(Instantiate(replacementPrefab, this.transform.position,
								this.transform.rotation));
			inst.transform.parent = this.transform.parent;
		}
		
		if(detachAndDelayParticles) {
			
			for(int i = 0; i < emitters.Length; i++) {
				if(emitters[i])
					emitters[i].emit = false;
			}
			
			for(int i = 0; i < psystems.Length; i++) {
				if(psystems[i])
					psystems[i].enableEmission = false;
			}
			
			// Checks once per frame. Sources destroyed in the meantime test false and are skipped,
			// and the loop ends when every remaining source reports zero particles.
			for( ; ; ) {
				
				yield return null;
				
				bool any = false;
				
				// The !any condition stops each scan at the first source that still holds
				// particles.
				for(int i = 0; !any && i < emitters.Length; i++)
					if(emitters[i] &&
						emitters[i].particleCount > 0)
					any = true;
				
				for(int i = 0; !any && i < psystems.Length; i++)
					if(psystems[i] &&
						psystems[i].particleCount > 0)
					any = true;
				
				if(!any)
					break;
			}
		}
				
		Destroy(this.gameObject);
	}
	
	/// <summary>
	/// Does the same work as Die but destroys the object at once, without waiting for particles to
	/// clear.
	/// </summary>
	public virtual void DieNow()
	{
		if(replacement)
			replacement.SetActive(true);
			
		if(replacementPrefab) {
			GameObject go = (GameObject)(Instantiate(replacementPrefab, this.transform.position,
								this.transform.rotation));
			go.transform.parent = this.transform.parent;
		}
		
		if(detachAndDelayParticles) {
			
			for(int i = 0; i < emitters.Length; i++)
				if(emitters[i])
					emitters[i].emit = false;
			
			for(int i = 0; i < psystems.Length; i++)
				if(psystems[i])
					psystems[i].enableEmission = false;
		}
		
		Destroy(this.gameObject);
	}
	
	public virtual void Main()
	{
	}
}

/*
 * Destroys its object delay seconds after its first Update. Before that it activates an optional
 * replacement and spawns an optional replacementPrefab with the same position, rotation and
 * parent. It also unparents the listed legacy emitters and stops their emission, so existing
 * particles can finish before autodestruct removes them.
 */
using System;
using UnityEngine;
using UnityScript.Lang;
using Boo.Lang;
 
[System.Serializable]
public class DestroyAfterDelay : MonoBehaviour
{
	public float delay = 10f;
	public ParticleEmitter[] detachAndDelayParticles;
	public GameObject replacement;
	public GameObject replacementPrefab;
	
	/// <summary>
	/// A negative value means not started, and the first Update sets the deadline. For example, a
	/// first Update at time 3 with delay 10 destroys the object on the first Update after time 13.
	/// </summary>
	private float dieTime = -1f;
	
	public virtual void Start()
	{
	}
	
	public virtual void Update()
	{
		if(!(dieTime >= 0))
			dieTime = Time.time + delay;
		
		if(Time.time > dieTime) {
			Die();
		}
	}
	
	public virtual void Die()
	{
		if(replacement)
			replacement.SetActive(true);
			
		if(replacementPrefab) {
			GameObject go = (GameObject)(Instantiate(replacementPrefab, this.transform.position,
								this.transform.rotation));
			go.transform.parent = this.transform.parent;
		}
		
		if(detachAndDelayParticles != null)
			for(int i = 0; i < detachAndDelayParticles.Length; i++) {
				detachAndDelayParticles[i].transform.parent = null;
				detachAndDelayParticles[i].emit = false;
				// Each listed emitter needs a ParticleAnimator for autodestruct to be set.
				ParticleAnimator pa =
					(ParticleAnimator)(detachAndDelayParticles[i].GetComponent(typeof(ParticleAnimator)));
				
				pa.autodestruct = true;
			}
			
		Destroy(this.gameObject);
	}
	
	public virtual void Main()
	{
	}
}

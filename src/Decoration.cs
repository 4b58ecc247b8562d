using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

[System.Serializable]
public class Decoration : MonoBehaviour
{
	public virtual void Start() {
		// A loaded piece that already has a rigidbody resumes the removal loop that
		// BecomeRigidbody would have started.
		if (this.GetComponent<Rigidbody>())	// If it's *already* a rigidbody, must be an already-moved item that's been loaded
			StartCoroutine(DestroyEventually());
	}
	public virtual void BecomeRigidbody() {
		if (!this.GetComponent<Rigidbody>()) {	// If there's already a rigidbody (e.g. become rigidbody by many quick hits), don't add another
			if (createOnBecomeRigidbody != null && createOnBecomeRigidbody.Length > 0) {
				var r = CurrentRoom();
				if (r) {
					var its = InventorySpec.Generate(createOnBecomeRigidbody, r.rnd, r);
					// Items that cannot be dropped near the piece are used up rather than left
					// where they were made.
					foreach (var it in its) if (!it.DropNear(this.transform.position, r.rnd)) it.UseUp();
				}
			}
			// A replacement takes the whole object's place, so no rigidbody is added and no
			// removal loop runs.
			if (destructionReplacement) {
				Instantiate(destructionReplacement, this.transform.position, this.transform.rotation);
				Destroy(this.gameObject);
			}
			else {
				// Vector3.one means the scale is left unchanged.
				if (scaleOnAttack!=Vector3.one)
					this.transform.localScale = scaleOnAttack;
				this.gameObject.AddComponent<Rigidbody>();
				StartCoroutine(DestroyEventually());
			}
		}
	}
	/// <summary>
	/// Never ends on its own. Relevance is checked every frame while the piece moves, then once a
	/// second after it sleeps, until it is destroyed.
	/// </summary>
	public virtual IEnumerator DestroyEventually() {
		var rb = this.GetComponent<Rigidbody>();
		while (true) {
			CheckRelevance();
			while (!rb.IsSleeping()) {	// Wait until it has stopped moving and/or falling...
				CheckRelevance();
				yield return null;
			}

			yield return new WaitForSeconds(1.0f);
		}
	}

	/// <summary>
	/// Only pieces already knocked loose are destroyed on disable; untouched scenery survives.
	/// </summary>
	public virtual void OnDisable() {
		if (this.GetComponent<Rigidbody>()) {
			Destroy(this.GetComponent<Rigidbody>());
			Destroy(this.gameObject);
		}
	}

	public virtual Room CurrentRoom()
	{
		return(Dungeon.instance.RoomAt(this.transform.position));
	}

	public virtual void CheckRelevance()
	{
		// If it is outside of any room, or its room is suspended, we destroy it.
		var room = CurrentRoom();
		if (!room || room.suspended)
			Destroy(this.gameObject);
	}

	public virtual bool BeAttacked(Attack attack, Creature attacker, Item weapon)
	{
		// True only for the hit that knocks it loose; later hits report nothing done.
		if (!this.GetComponent<Rigidbody>()) {	// Do-nothing for repeated hits while it's falling
			BecomeRigidbody();
			return(true);
		}
		else
			return(false);
	}

	public string label = "";
	public virtual string Label()
	{
		if (String.IsNullOrEmpty(label))
			label = name.ToLower();
		return(label);
	}

	// Optional customization
	public InventorySpec[] createOnBecomeRigidbody;
	public GameObject destructionReplacement = null;
	public Vector3 scaleOnAttack = Vector3.one;

}

using UnityEngine;
using System;
using Boo.Lang;

[System.Serializable]
public class EggInLoader : MonoBehaviour
{
	// For holiday mode!
	public Material eggColourfulMaterial;
	public RandomColorSpec[] randomizedColors;
	
	
	// In addition up the hatch force, contain a toggle as to whether we should hatch at all.
	int hatch;
	
	public GameObject gasCloud;
	
	public EggInLoader()
	{
	}
	
	// Get the egg's colours
	public virtual void Start()
	{
		// Coloured eggs appear 20% of the time during Easter and 0.1% at other times.
		if(UnityEngine.Random.value < (Dungeon.IsEaster() ? 0.2f : 0.001f))
		{
			// Randomize colors for special eggs
			Material mat = (Material) GameObject.Instantiate(eggColourfulMaterial);
			foreach(RandomColorSpec r in randomizedColors)
			{
				r.Randomize( RandomStream.TimeDependent() );
				mat.SetColor(r.color, r.result);
			}
			
			foreach(Renderer rd in GetComponentsInChildren<Renderer>(true))
			{
				Material[] mm = rd.sharedMaterials;
				if(mm.Length == 1)	mm[0] = mat;
				else				mm[1] = mat;
				
				rd.sharedMaterials = mm;
			}
		}
	}
	
	// Track hitting hard
	public virtual void OnCollisionEnter(Collision collision)
	{
		if(collision.relativeVelocity.sqrMagnitude > 50)
			hatch = (int) collision.relativeVelocity.sqrMagnitude;
	}
	
	// Split up the egg in the air
	// Similar to Egg.Hatch
	public virtual void Hatch(float force)
	{
		Transform partsGroup = transform.Find("Parts");
		partsGroup.parent = null;
		
		gameObject.SetActive(false);
		partsGroup.gameObject.SetActive(true);
		
		foreach(Rigidbody r in partsGroup.GetComponentsInChildren<Rigidbody>())
		{
			// Shell speed grows with the square root of the force, which is the impact speed
			// itself, e.g. a force of 64 gives a factor of 8.
			r.velocity = (r.transform.position - (partsGroup.position + partsGroup.up * 0.35f))* 1.0f * Mathf.Pow(force,0.5f);
			// The fragments are removed after 17 to 22 seconds so the loading screen does not fill
			// up.
			GameObject.Destroy(r.gameObject, 17+(UnityEngine.Random.value*5));
		}
		
		// 23% of breaks push nearby bodies and release a gas cloud scaled to the egg.
		if(UnityEngine.Random.value < 0.23f)
		{
			Vector3 pos = transform.position;
			float radius = 1.5f * transform.localScale.x;
			Collider[] col = Physics.OverlapSphere(pos, radius);
			foreach(Collider c in col)
			{
				Rigidbody rb = c.GetComponent<Rigidbody>();
				if(rb != null)
					rb.AddExplosionForce(550, pos, radius, 3.0f);
			}
			
			GameObject cloud = (GameObject)Instantiate(gasCloud, transform.position, transform.rotation);
			cloud.transform.localScale = this.transform.localScale;
		}
		
		// The short delay lets this frame's work finish before the egg is destroyed.
		GameObject.Destroy(this.gameObject, 0.1f);
	}
	
	// Handle update
	public virtual void Update()
	{
		if(hatch > 0)
			Hatch(hatch);
	}
}

using UnityEngine;

/// <summary>
/// Optional component on a model that replaces a creature when it dies: it takes over the
/// creature's size and its renderers' materials, so the remains look like the body.
/// </summary>
public class DeathReplacement : MonoBehaviour
{
	public virtual void SetFromCreature(Creature c)
	{
		transform.localScale = c.transform.localScale;
		Renderer[] from = c.GetComponentsInChildren<Renderer>(true);
		Renderer[] to = GetComponentsInChildren<Renderer>(true);
		for (int i = 0; i < to.Length && i < from.Length; i++)
			to[i].sharedMaterials = from[i].sharedMaterials;
	}
}

using UnityEngine;

[System.Serializable]
public class Popsiclize : MonoBehaviour
{
	public GameObject onDestroyObject;
	
	public virtual void Start ()
	{
		// The Creature is looked up from the original parent, so this must run before the
		// reparenting on the next line.
		Creature monster = Util.GetComponentInParent(transform.parent, typeof(Creature)) as Creature;
		transform.parent = monster.transform;
		// Scale takes zSize, ySize, xSize in that order so the effect covers the monster's whole
		// body.
		transform.localScale = new Vector3(monster.monsterType.zSize, monster.monsterType.ySize, monster.monsterType.xSize); //I know this looks weird, but no, the X,Y,Z comes in the Z,Y,X order
		transform.position = monster.transform.position;
		transform.localRotation = Quaternion.identity;
	}

	public virtual void OnDestroy ()
	{
		// Nothing spawns on removal when no follow-up object is assigned.
		if (onDestroyObject)
			Instantiate(onDestroyObject, transform.position, transform.rotation);
	}
}

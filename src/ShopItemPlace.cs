/*
 * Scene component marking a shop item spot, with its allowed categories, item type names and
 * runtime-only fields for resolved types and the last placed item. In the editor it draws a small
 * green cube at its position.
 */
using System;
using UnityEngine;

[Serializable]
public class ShopItemPlace : MonoBehaviour
{
	/// <summary>
	/// Defaults to all eighteen listed item categories.
	/// </summary>
	public ItemCategory[] categories = new []{ ItemCategory.Potion,
        		ItemCategory.Scroll,
        		ItemCategory.Spellbook,
        		ItemCategory.Wand,
        		ItemCategory.Ring,
        		ItemCategory.Amulet,
        		ItemCategory.Helm,
        		ItemCategory.Cloak,
        		ItemCategory.Boots,
        		ItemCategory.Gauntlets,
        		ItemCategory.Suit,
        		ItemCategory.Shield,
        		ItemCategory.Weapon,
        		ItemCategory.Robe,
        		ItemCategory.Container,
        		ItemCategory.Tool,
        		ItemCategory.Food,
        		ItemCategory.Clothes};

	public bool deleteParentIfUnused;

	public String[] itemTypeNames;
	/// <summary>
	/// Not saved by Unity's serializer, so this stays null until code assigns it.
	/// </summary>
	[NonSerialized]
	public ItemType[] itemTypes;

	[NonSerialized]
	public Item lastItemPlaced;
	
	public virtual void OnDrawGizmos()
	{
		Gizmos.color = Color.green;
		// A 0.2 cube raised by 0.1 puts its bottom face exactly at the transform position.
		Gizmos.DrawCube(transform.position + new Vector3(0, 0.1f, 0), new Vector3(0.2f, 0.2f, 0.2f));
	}
}

/*
 * Serializable recipe listing result inventory specs, ingredients and a description string.
 */
using UnityEngine;

[System.Serializable]
public class ItemRecipe {
	public InventorySpec[] result;
	public ItemRecipeIngredient[] from;
	public string descriptionIfAllNeeded;
}

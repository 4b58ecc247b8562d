using System;

/// <summary>
/// Inspector data: an item type name and how many of it a recipe uses.
/// </summary>
[Serializable]
public class ItemRecipeIngredient
{
	public string item;
	public int count = 1;
}

/*
 * Serializable recipe naming an item with red and blue integer values.
 */
using UnityEngine;

[System.Serializable]
public class PotionRecipe {
	public string item;
	public int red, blue;
	public PotionRecipe(string i, int r, int b){
		item = i;  red = r;  blue = b;
	}
}

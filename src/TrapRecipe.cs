/*
 * Serializable recipe pairing an item name with a string array, which the constructor stores
 * without copying.
 */
using UnityEngine;

[System.Serializable]
public class TrapRecipe {
	public string item;
	public string[] from;
	public TrapRecipe(string i, string[] f){
		item = i;  from = f;
	}
}

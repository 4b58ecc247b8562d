/*
 * Serializable pair holding a BUC value and a float enchantment.
 */
using UnityEngine;

[System.Serializable]
public class BucAndEnchantment {
	public BUC buc;
	public float enchantment;
}

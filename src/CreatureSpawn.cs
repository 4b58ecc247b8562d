/*
 * Serializable spawn entry giving a creature name, animation, depth, count and max, plus inventory
 * options and loot specs.
 */
using System;
using UnityEngine;

[Serializable]
public class CreatureSpawn {
    public String creature;
    public String animation;
    public int depth;
    public int count = 1;
    public int max = 20;
    public bool clearInventory;
    public InventorySpec[] addInventory;
    public InventorySpec[] loot;
}

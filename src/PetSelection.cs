/*
 * Serializable pair naming a pet's monster and a numeric skin index.
 */
using System;
using UnityEngine;

[Serializable]
public class PetSelection {
    public String monster;
    public int skin;
}

/*
 * Plain data holders for a player's stats, items and spells; [Serializable] lets Unity show and
 * store their public fields inline.
 */
using System;
using UnityEngine;

[Serializable]
public class Player
{
    public string name;
    public GameObject obj;
    public string[] items;

    public int life;
    public float damage;
    public int level;

    public MagicSpell[] spells;
}

[Serializable]
public class MagicSpell
{
    public string name;
    public UnityEngine.Object target;
}

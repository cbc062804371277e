/*
 * Describes one drop, with its item type, rarity and gold amount. The constructor sets them and
 * they are exposed read-only. BattleInfo keeps arrays of these per unit ID.
 */
using System;
using UnityEngine;

[System.Serializable]
public class DropInfo
{
    private DropItemType type;
    private ulong rare;
    private ulong gold;

    public DropInfo(DropItemType type, ulong rare, ulong gold)
    {
        this.type = type;
        this.rare = rare;
        this.gold = gold;
    }

    public DropItemType Type { get { return type; } }
    public ulong Rare { get { return rare; } }
    public ulong Gold { get { return gold; } }
}

/*
 * Lookup tables from a character to a sprite name, used by UINumericBalloon to turn its text into
 * one sprite per letter. Digits come in three styles, damage, critical and recovery, each in a
 * large and a small size, and the balloon uses the small set for values under 5000. A character
 * outside a table's keys would throw on lookup, so each digit table covers 0 to 9 and the label
 * table covers the letters the balloon writes. The tables are public static fields, so any change
 * to them is seen by every balloon.
 */
using UnityEngine;
using System.Collections.Generic;

public static class UINumericBalloonDic
{

    /// <summary>
    /// Large damage digits, for plain damage of 5000 or more.
    /// </summary>
    public static Dictionary<char, string> damageSpriteNameDict = new Dictionary<char, string>()
    {
        {'0', "battle_damage_num_0"},
        {'1', "battle_damage_num_1"},
        {'2', "battle_damage_num_2"},
        {'3', "battle_damage_num_3"},
        {'4', "battle_damage_num_4"},
        {'5', "battle_damage_num_5"},
        {'6', "battle_damage_num_6"},
        {'7', "battle_damage_num_7"},
        {'8', "battle_damage_num_8"},
        {'9', "battle_damage_num_9"}

    };

    /// <summary>
    /// Large critical digits, for damage of 5000 or more with bit 16 set.
    /// </summary>
    public static Dictionary<char, string> criticalSpriteNameDict = new Dictionary<char, string>()
    {
        {'0', "battle_damage_num_critical_0"},
        {'1', "battle_damage_num_critical_1"},
        {'2', "battle_damage_num_critical_2"},
        {'3', "battle_damage_num_critical_3"},
        {'4', "battle_damage_num_critical_4"},
        {'5', "battle_damage_num_critical_5"},
        {'6', "battle_damage_num_critical_6"},
        {'7', "battle_damage_num_critical_7"},
        {'8', "battle_damage_num_critical_8"},
        {'9', "battle_damage_num_critical_9"}
    };

    /// <summary>
    /// Large recovery digits, for recovery of 5000 or more.
    /// </summary>
    public static Dictionary<char, string> recoverySpriteNameDict = new Dictionary<char, string>()
    {
        {'0', "battle_damage_num_recovery_0"},
        {'1', "battle_damage_num_recovery_1"},
        {'2', "battle_damage_num_recovery_2"},
        {'3', "battle_damage_num_recovery_3"},
        {'4', "battle_damage_num_recovery_4"},
        {'5', "battle_damage_num_recovery_5"},
        {'6', "battle_damage_num_recovery_6"},
        {'7', "battle_damage_num_recovery_7"},
        {'8', "battle_damage_num_recovery_8"},
        {'9', "battle_damage_num_recovery_9"}
    };


    /// <summary>
    /// Small damage digits, for plain damage below 5000.
    /// </summary>
    public static Dictionary<char, string> damageSmallSpriteNameDict = new Dictionary<char, string>()
    {
        {'0', "battle_damage_small_num_0"},
        {'1', "battle_damage_small_num_1"},
        {'2', "battle_damage_small_num_2"},
        {'3', "battle_damage_small_num_3"},
        {'4', "battle_damage_small_num_4"},
        {'5', "battle_damage_small_num_5"},
        {'6', "battle_damage_small_num_6"},
        {'7', "battle_damage_small_num_7"},
        {'8', "battle_damage_small_num_8"},
        {'9', "battle_damage_small_num_9"}
    };

    /// <summary>
    /// Small critical digits, for critical damage below 5000.
    /// </summary>
    public static Dictionary<char, string> criticalSmallSpriteNameDict = new Dictionary<char, string>()
    {
        {'0', "battle_damage_small_num_critical_0"},
        {'1', "battle_damage_small_num_critical_1"},
        {'2', "battle_damage_small_num_critical_2"},
        {'3', "battle_damage_small_num_critical_3"},
        {'4', "battle_damage_small_num_critical_4"},
        {'5', "battle_damage_small_num_critical_5"},
        {'6', "battle_damage_small_num_critical_6"},
        {'7', "battle_damage_small_num_critical_7"},
        {'8', "battle_damage_small_num_critical_8"},
        {'9', "battle_damage_small_num_critical_9"}
    };

    /// <summary>
    /// Small recovery digits, for recovery below 5000.
    /// </summary>
    public static Dictionary<char, string> recoverySmallSpriteNameDict = new Dictionary<char, string>()
    {
        {'0', "battle_damage_small_num_recovery_0"},
        {'1', "battle_damage_small_num_recovery_1"},
        {'2', "battle_damage_small_num_recovery_2"},
        {'3', "battle_damage_small_num_recovery_3"},
        {'4', "battle_damage_small_num_recovery_4"},
        {'5', "battle_damage_small_num_recovery_5"},
        {'6', "battle_damage_small_num_recovery_6"},
        {'7', "battle_damage_small_num_recovery_7"},
        {'8', "battle_damage_small_num_recovery_8"},
        {'9', "battle_damage_small_num_recovery_9"}
    };

    /// <summary>
    /// Letters for the "miss" text and the single "w" label; both sizes use this one table.
    /// </summary>
    public static Dictionary<char, string> labelDict = new Dictionary<char, string>(){
        {'m', "number_damage_m"},
        {'i', "number_damage_i"},
        {'s', "number_damage_s"},
        {'w', "weak"}
    };
}

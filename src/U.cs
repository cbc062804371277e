/*
 * Static helpers for the UI. They cover instantiating a prefab with a reset local transform,
 * computing an age from year and month, and splitting an experience gain into per-level progress
 * bar segments for units and equipment. They also build a relative last-login text and the
 * displayed party power.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Security.Cryptography;
using StylishRPG;

public static class U
{
    public static GameObject Instantiate(UnityEngine.Object o, Transform parent = null)
    {
        // o must be a GameObject; the as cast yields null for anything else.
        GameObject go = UnityEngine.Object.Instantiate(o) as GameObject;
        Transform t = go.transform;
        if (parent)
        {
            t.parent = parent;
        }
        // Assigning parent keeps the world transform, so these resets are what place the object at
        // the parent's origin with unit scale.
        t.localPosition = Vector3.zero;
        t.localRotation = Quaternion.identity;
        t.localScale = Vector3.one;
        return go;
    }

    /// <summary>
    /// The birthday month itself counts as not yet reached. For birth month 4 and current month 5,
    /// the age is year difference; for birth month 5 and current month 5, it is year difference
    /// minus 1.
    /// </summary>
    public static int CalcAge(int currentYear, int currentMonth, int birthYear, int birthMonth)
    {
        int age = currentYear - birthYear - 1;
        if (birthMonth < currentMonth)
            age++;
        return age;
    }

    /// <summary>
    /// Returns one segment per level crossed, |toLevel - fromLevel| + 1 in total. The first segment
    /// starts at fromExp's fraction, the last ends at toExp's fraction, and middle segments run 0→1
    /// (or 1→0 when levels decrease). Example: from level 3 at 50/100 to level 5 at 20/200 gives
    /// 0.5→1, 0→1, 0→0.1.
    /// </summary>
    public static List<ProgressBarArg> GetExpBarArgs(
                                   PlayerUnits unit,

                                   ulong fromLevel,
                                   ulong fromExp,

                                   ulong toLevel,
                                   ulong toExp,

                                   float durationSecondForOneLevelUp
        )
    {

        var args = new List<ProgressBarArg>();

        // A level at or above max is treated as max−1 with a full bar, so its fraction is computed
        // against max−1's requirement.
        if (fromLevel >= unit.CharacterParameter.MaxLevel()) {
        fromLevel--;
        fromExp = unit.GetMasterExpToLevelUpWithoutBeforeLevel(fromLevel);
        }

        if (toLevel >= unit.CharacterParameter.MaxLevel()) {
        toLevel--;
        toExp = unit.GetMasterExpToLevelUpWithoutBeforeLevel(toLevel);
        }

        // ulong subtraction wraps when toLevel < fromLevel; the unchecked int cast keeps the low
        // 32 bits. Example: from 5 to 3 gives −2, and Abs gives 2.
        int num = Mathf.Abs((int)(toLevel - fromLevel));

        for (int i = 0; i <= num; i++)
        {
            var arg = new ProgressBarArg();

            var fromVal = toLevel >= fromLevel ? 0f : 1f;
            var toVal = toLevel >= fromLevel ? 1f : 0f;

            arg.startVal = i == 0 ? (float)fromExp / (float)unit.GetMasterExpToLevelUpWithoutBeforeLevel(fromLevel) : fromVal;
            arg.endVal = i == num ? (float)toExp / (float)unit.GetMasterExpToLevelUpWithoutBeforeLevel(toLevel) : toVal;
            arg.durationSecond = durationSecondForOneLevelUp;
            args.Add(arg);
        }

        return args;
    }

    /// <summary>
    /// Same segmentation as the unit overload, using the equipment's max level and experience
    /// requirements.
    /// </summary>
    public static List<ProgressBarArg> GetExpBarArgs(
                                   EquipmentInventory baseEquipmentInventory,

                                   ulong fromLevel,
                                   ulong fromExp,

                                   ulong toLevel,
                                   ulong toExp,

                                   float durationSecondForOneLevelUp
        )
    {

        var args = new List<ProgressBarArg>();

        if (fromLevel >= baseEquipmentInventory.EquipmentParameter.MaxLevel()) {
        fromLevel--;
        fromExp = baseEquipmentInventory.GetMasterExpToLevelUpWithoutBeforeLevel(fromLevel);
        }

        if (toLevel >= baseEquipmentInventory.EquipmentParameter.MaxLevel()) {
        toLevel--;
        toExp = baseEquipmentInventory.GetMasterExpToLevelUpWithoutBeforeLevel(toLevel);
        }

        int num = Mathf.Abs((int)(toLevel - fromLevel));

        for (int i = 0; i <= num; i++)
        {
            var arg = new ProgressBarArg();

            var fromVal = toLevel >= fromLevel ? 0f : 1f;
            var toVal = toLevel >= fromLevel ? 1f : 0f;

            arg.startVal = i == 0 ? (float)fromExp / (float)baseEquipmentInventory.GetMasterExpToLevelUpWithoutBeforeLevel(fromLevel) : fromVal;
            arg.endVal = i == num ? (float)toExp / (float)baseEquipmentInventory.GetMasterExpToLevelUpWithoutBeforeLevel(toLevel) : toVal;
            arg.durationSecond = durationSecondForOneLevelUp;
            args.Add(arg);
        }

        return args;
    }

    public static string GetLastTimeString(long lastTimeUnixTimestampMillisec, ulong nowUnixTimestampMillisec)
    {
        // A negative value becomes a huge ulong here, so the result is null.
        return GetLastTimeString((ulong)lastTimeUnixTimestampMillisec, nowUnixTimestampMillisec);
    }

    /// <summary>
    /// Returns null if now is earlier than the last time. Elapsed seconds are bucketed: up to 300 s
    /// shows 5 minutes. Under 3000 s rounds up to the next ten minutes. Under one day shows floored
    /// hours, and under 100 days shows floored days. Anything older returns an empty string.
    /// </summary>
    public static string GetLastTimeString(ulong lastTimeUnixTimestampMillisec, ulong nowUnixTimestampMillisec)
    {
        if(nowUnixTimestampMillisec < lastTimeUnixTimestampMillisec)
            return null;

        ulong span = (nowUnixTimestampMillisec - lastTimeUnixTimestampMillisec) / 1000;

        
        if(span <= 5 * 60)
        {
            return Localization.Format("DIC_LAST_LOGIN_MINUTES_FORMAT1", 5);
        }
        else if(span < 50 * 60)
        {
            ulong m = span / 60 / 10;
            // m is 0..4, and string concatenation yields "10".."50". Example: 301 s gives m=0 and
            // "10"; 600 s gives m=1 and "20".
            return Localization.Format("DIC_LAST_LOGIN_MINUTES_FORMAT1", (m + 1) + "0");
        }
        else if(span < 1 * 24 * 60 * 60) // 1日
        {
            ulong hour = span / 60 / 60;
            return Localization.Format("DIC_LAST_LOGIN_HOURS_FORMAT1", hour);
        }
        else if(span < 1 * 24 * 60 * 60 * 100) // 100日
        {
            return Localization.Format("DIC_LAST_LOGIN_DAYS_FORMAT1", span / 60 / 60 / 24);
        }

        return string.Empty;
    }

    public static string PartyTotalPowerLabelText(ulong partyTotalPower)
    {
        // The shown value is five times the stored total.
        return (partyTotalPower * 5).ToString();
    }
}

/*
 * Converts a navigator SD animation enum value into the animation name string to play. Every
 * mapped string is spelled like its enum member. Unlike the basic motion table, this one has
 * ridicule and no init.
 */
using System.Collections.Generic;

internal static class NaviCharaAnimationExt
{
    private static readonly Dictionary<NaviSDAnimationNames, string> nameMap = new Dictionary<NaviSDAnimationNames, string>
    {
        { NaviSDAnimationNames.anger, "anger" },
        { NaviSDAnimationNames.breath, "breath" },
        { NaviSDAnimationNames.damage, "damage" },
        { NaviSDAnimationNames.laugh, "laugh" },
        { NaviSDAnimationNames.ridicule, "ridicule" },
        { NaviSDAnimationNames.sad, "sad" },
        { NaviSDAnimationNames.shy, "shy" },
        { NaviSDAnimationNames.stretch, "stretch" },
        { NaviSDAnimationNames.surprise, "surprise" },
        { NaviSDAnimationNames.sweet, "sweet" },
        { NaviSDAnimationNames.talk, "talk" },
        { NaviSDAnimationNames.walk, "walk" }
    };

    public static string GetAnimationName(this NaviSDAnimationNames nameType)
    {
        string animationName;

        if (nameMap.TryGetValue(nameType, out animationName))
        {
            return animationName;
        }
        // Null means the value has no table entry, so callers must check before playing it.
        return null;
    }
}

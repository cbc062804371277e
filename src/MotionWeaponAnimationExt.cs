/*
 * Maps weapon motion enum values to animation state names for playback. Values missing from the
 * table return null, so callers must check before using the result.
 */
using System.Collections.Generic;

internal static class MotionWeaponAnimationExt
{
    /// <summary>
    /// Most names are spelled like their enum member. The two transition entries differ:
    /// breath_step maps to "breath-&gt;step" and cast_step maps to "cast-&gt;step", so the enum
    /// member's name cannot stand in for the lookup.
    /// </summary>
    private static readonly Dictionary<MotionWeaponAnimationNames, string> nameMap = new Dictionary<MotionWeaponAnimationNames, string>
    {
        { MotionWeaponAnimationNames.attack_large, "attack_large" },
        { MotionWeaponAnimationNames.attack_middle, "attack_middle" },
        { MotionWeaponAnimationNames.breath, "breath" },
        { MotionWeaponAnimationNames.breath_step, "breath->step" },
        { MotionWeaponAnimationNames.cast, "cast" },
        { MotionWeaponAnimationNames.cast_step, "cast->step" },
        { MotionWeaponAnimationNames.cast_opening, "cast_opening" },
        { MotionWeaponAnimationNames.damage_back, "damage_back" },
        { MotionWeaponAnimationNames.damage_down, "damage_down" },
        { MotionWeaponAnimationNames.damage_knockout, "damage_knockout" },
        { MotionWeaponAnimationNames.dash, "dash" },
        { MotionWeaponAnimationNames.pleasure, "pleasure" },
        { MotionWeaponAnimationNames.pleasure_loop, "pleasure_loop" },
        { MotionWeaponAnimationNames.resurrection, "resurrection" },
        { MotionWeaponAnimationNames.support, "support" },
        { MotionWeaponAnimationNames.walk, "walk" }
    };

    public static string GetAnimationName(this MotionWeaponAnimationNames nameType)
    {
        string animationName;

        if (nameMap.TryGetValue(nameType, out animationName))
        {
            return animationName;
        }
        return null;
    }
}

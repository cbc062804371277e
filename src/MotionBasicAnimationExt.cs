/*
 * Converts a basic motion enum value to the animation name string used to play it. Each mapped
 * string is spelled exactly like its enum member. Values not in the table yield null rather than
 * an empty string.
 */
using System.Collections.Generic;

internal static class MotionBasicAnimationExt
{
    private static readonly Dictionary<MotionBasicAnimationNames, string> nameMap = new Dictionary<MotionBasicAnimationNames, string>
    {
        { MotionBasicAnimationNames.anger, "anger" },
        { MotionBasicAnimationNames.breath, "breath" },
        { MotionBasicAnimationNames.damage, "damage" },
        { MotionBasicAnimationNames.init, "init" },
        { MotionBasicAnimationNames.laugh, "laugh" },
        { MotionBasicAnimationNames.sad, "sad" },
        { MotionBasicAnimationNames.shy, "shy" },
        { MotionBasicAnimationNames.stretch, "stretch" },
        { MotionBasicAnimationNames.surprise, "surprise" },
        { MotionBasicAnimationNames.sweet, "sweet" },
        { MotionBasicAnimationNames.talk, "talk" },
        { MotionBasicAnimationNames.walk, "walk" }
    };

    public static string GetAnimationName(this MotionBasicAnimationNames nameType)
    {
        string animationName;

        if (nameMap.TryGetValue(nameType, out animationName))
        {
            return animationName;
        }
        // Null means the enum value has no table entry, for example a member added to the enum
        // without a matching line in nameMap.
        return null;
    }
}

/*
 * Maps the two preview motions, breath and dash, to their animation name strings. Any other enum
 * value returns null.
 */
using System.Collections.Generic;

internal static class MotionPreviewAnimationExt
{
    private static readonly Dictionary<MotionPreviewAnimationNames, string> nameMap = new Dictionary<MotionPreviewAnimationNames, string>
    {
        { MotionPreviewAnimationNames.breath, "breath" },
        { MotionPreviewAnimationNames.dash, "dash" },
    };

    public static string GetAnimationName(this MotionPreviewAnimationNames nameType)
    {
        string animationName;

        if (nameMap.TryGetValue(nameType, out animationName))
        {
            return animationName;
        }
        return null;
    }
}

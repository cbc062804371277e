/*
 * Converts a story animation enum value into its animation name string, each spelled like the enum
 * member. Unmapped values return null. This set has normal and ridicule, and it has no breath,
 * talk or walk entries.
 */
using System.Collections.Generic;

internal static class StoryAnimationExt
{
    private static readonly Dictionary<StoryAnimationNames, string> nameMap = new Dictionary<StoryAnimationNames, string>
    {
        { StoryAnimationNames.anger, "anger" },
        { StoryAnimationNames.damage, "damage" },
        { StoryAnimationNames.laugh, "laugh" },
        { StoryAnimationNames.normal, "normal" },
        { StoryAnimationNames.ridicule, "ridicule" },
        { StoryAnimationNames.sad, "sad" },
        { StoryAnimationNames.shy, "shy" },
        { StoryAnimationNames.surprise, "surprise" },
        { StoryAnimationNames.sweet, "sweet" }
    };

    public static string GetAnimationName(this StoryAnimationNames nameType)
    {
        string animationName;

        if (nameMap.TryGetValue(nameType, out animationName))
        {
            return animationName;
        }
        // Returning null instead of throwing lets callers skip playback for values that have no
        // entry.
        return null;
    }
}

/// <summary>
/// Sorts BPUnitEffectType values into two groups: Poison, DeadlyPoison, Paralysis and Regen count
/// as condition effects, and every other value counts as a buff or debuff.
/// </summary>
internal static class BPUnitEffectTypeExtensions
{
    public static bool IsConditionEffect(this BPUnitEffectType effectType)
    {
        switch (effectType) {
        case BPUnitEffectType.Poison:
        case BPUnitEffectType.DeadlyPoison:
        case BPUnitEffectType.Paralysis:
        case BPUnitEffectType.Regen:
            return true;
        }

        return false;
    }

    public static bool IsBuffOrDebuffEffect(this BPUnitEffectType effectType)
    {
        return !effectType.IsConditionEffect();
    }
}

/// <summary>
/// TargetType用の拡張メソッドクラス
/// </summary>

// *** Function ***
// IsAnyMembersSideExceptTrigger()    自身のMembers と同じ陣営かチェック
// TargetUnitType()                   自身と同じ陣営だったら自身の陣営、自身と対立する陣営だったら自身と対立した陣営のユニットに対してアプローチするメソッド
// IsNeedSelectTarget()               ターゲットの選択が必要かどうかのメソッド
// CanTargetDeadUnit()                Whether dead units can be targeted

internal static class TargetTypeExtension
{
    // Members陣営 (ユーティリティユニットを含む) であるかチェックするメソッド
    public static bool IsAnyMembersSideExceptTrigger(this TargetType targetType)
    {
        // Depends on declaration order: every value numerically from AllMembers through
        // SelectedMember matches. The three dead-member values are checked separately.
        return ((TargetType.AllMembers <= targetType && targetType <= TargetType.SelectedMember) ||
                targetType == TargetType.SelectedDeadMember || targetType == TargetType.RandomDeadMember ||
                targetType == TargetType.AllDeadMembers);
    }

    public static BattleUnit.UnitType TargetUnitType(this TargetType targetType, BattleUnit.UnitType triggerUnitType)
    {
        // Every value at or above AllMembers resolves to the trigger unit's own side, and every
        // lower value resolves to the opposite side. For example, a Member trigger with a value
        // below AllMembers gets Enemy. Any trigger type other than Member maps to Member.
        if (TargetType.AllMembers <= targetType)
        {
            // [トリガーのユニット == 攻撃側]
            return triggerUnitType;
        }
        else
        {
            // [トリガーのユニット == 受ける側]
            return triggerUnitType == BattleUnit.UnitType.Member ? BattleUnit.UnitType.Enemy : BattleUnit.UnitType.Member;
        }
    }

    public static bool IsNeedSelectTarget(this TargetType targetType)
    {
        // Only these three values need a chosen target; every other value returns false.
        switch (targetType)
        {
            case TargetType.SelectedEnemy:
            case TargetType.SelectedMember:
            case TargetType.SelectedDeadMember:
                return true;
            default:
                return false;
        }
    }

    public static bool CanTargetDeadUnit(this TargetType targetType)
    {
        // True only for the three dead-member values; all others cannot target dead units.
        switch (targetType)
        {
            case TargetType.SelectedDeadMember:
            case TargetType.RandomDeadMember:
            case TargetType.AllDeadMembers:
                return true;
            default:
                return false;
        }
    }
}
